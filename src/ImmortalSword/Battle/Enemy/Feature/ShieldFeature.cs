using ImmortalSword.Battle.Buff;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Raises a Shield buff of value_1 rounds when enabled and again every round_time_1 rounds, so
    /// the monster (or boss) has shield windows.
    /// </summary>
    public class ShieldFeature : IntervalRoundsFeature
    {
        protected override void OnEnable() => MonsterUnit.AddBuff(BuffType.Shield, Data.value_1);

        protected override void OnTriggerRound() => MonsterUnit.AddBuff(BuffType.Shield, Data.value_1);

        protected override void OnDisable() => MonsterUnit.RemoveBuff(BuffType.Shield);
    }
}
