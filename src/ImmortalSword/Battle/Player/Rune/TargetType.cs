namespace ImmortalSword.Battle.Player.Rune
{
    /// <summary>
    /// SkillData.target_1 of a rune; 0 means the rune picks no target.
    /// </summary>
    public enum TargetType
    {
        EnemyOne = 1,
        EnemyOneExceptBoss = 2,
        EnemyAll = 3,
        RandomEnemyOne = 4,
    }
}
