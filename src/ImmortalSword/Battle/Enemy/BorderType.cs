namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// Border looks and hit rules; Iron and IronBoss have no rule of their own in Border and hit as
    /// Normal.
    /// </summary>
    public enum BorderType
    {
        Normal,
        Shield,
        BrokenShield,
        WeakSpot,
        BossWeak,
        BossShield,
        Iron,
        IronBoss,
    }
}
