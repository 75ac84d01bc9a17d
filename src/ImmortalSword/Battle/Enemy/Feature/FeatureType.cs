namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Monster feature kinds; the values are SkillData.state_1 of the feature skills.
    /// </summary>
    public enum FeatureType
    {
        None = 0,
        Alpha = 1,
        Absorb = 2,
        Devour = 3,
        Division = 4,
        Recovery = 5,
        Rotate = 6,
        Treat = 7,
        CriticalHit = 8,
        FastMove = 9,
        Shield = 10,
        Burst = 11,
        Cyclone = 12,
        Suck = 13,
        Shrink = 14,
        Summon = 15,
        Revive = 16,
        ReviveEgg = 17,
        Immobility = 18,
    }
}
