namespace ImmortalSword.Battle.Buff
{
    public enum AddResult
    {
        // The new buff is added beside the existing one.
        Accept,
        Reject,
        Remove,
        Reset,
    }
}
