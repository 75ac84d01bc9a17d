using ImmortalSword.Media;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Every round_time_1 rounds each neighbour monster loses value_1 percent of its current HP,
    /// and the monster is cured by what they lost.
    /// </summary>
    public class SuckFeature : IntervalRoundsFeature
    {
        protected override void OnTriggerRound()
        {
            var rule = BattleSystem.FightingRule;
            var self = MonsterUnit.transform;
            var total = 0;
            foreach (var monster in BattleSystem.MonsterLegion.NeighborMonsters(MonsterUnit))
            {
                // Truncated, so a neighbour is never drained to death by its own share.
                var hp = (int)(monster.Hp * Data.value_1 / 100F);
                if (hp <= 0) continue;
                var before = monster.Hp;
                rule.HurtMonster(monster, hp);
                // A shielded neighbour blocks the drain and gives nothing.
                total += before - monster.Hp;
                EffectUtils.PlaySuck(self, self.InverseTransformPoint(monster.Position));
            }
            if (total > 0) rule.Cure(MonsterUnit, total);
        }
    }
}
