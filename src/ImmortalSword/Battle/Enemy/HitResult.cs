namespace ImmortalSword.Battle.Enemy
{
    /// <summary>
    /// How a unit took a hit. Miss is None: FightingRule skips a None result, and a miss is a hit
    /// on something that loses no HP, such as a prop.
    /// </summary>
    public enum HitResult
    {
        None = 0,
        Miss = None,
        Normal,
        Blocked,
        Precise,
        Critical,
    }
}
