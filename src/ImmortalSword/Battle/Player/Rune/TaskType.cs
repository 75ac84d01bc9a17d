/*
 * Each member is pinned to the number stored in skill data, and the values run from 1 to 21
 * without gaps. Members can only be added or reordered if every existing number stays the same.
 */
namespace ImmortalSword.Battle.Player.Rune
{
    /// <summary>
    /// SkillData.state_1..3 of a rune; 0 means no task.
    /// </summary>
    public enum TaskType
    {
        ConstantHit = 1,
        PercentHit = 2,
        FatalHit = 3,
        ContinuePercentHit = 4,
        Retreat = 5,
        Freeze = 6,
        ExtraAimReflect = 7,
        ReinforceSwords = 8,
        GenerateBuff = 9,
        Reorder = 10,
        SealFeature = 11,
        ChainHit = 12,
        Penetrate = 13,
        ExtraMirror = 14,
        Fire = 15,
        Lightning = 16,
        XShapedLight = 17,
        SwordRain = 18,
        MirrorSword = 19,
        WindWall = 20,
        SpiderWeb = 21,
    }
}
