namespace ImmortalSword.Battle.Player
{
    /// <summary>
    /// The order matters: EmitTween and every state after it count as launched.
    /// </summary>
    public enum SwordState
    {
        Idle,
        Ready,
        EmitTween,
        EmitPhysic,
        Immobility,
    }
}
