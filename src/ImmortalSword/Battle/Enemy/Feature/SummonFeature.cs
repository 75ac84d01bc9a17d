using ImmortalSword.Media;

namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Every round_time_1 rounds up to value_2 monsters of id target_1, each with value_1 percent
    /// of the summoner's max HP, fade in on random free neighbour cells.
    /// </summary>
    public class SummonFeature : IntervalRoundsFeature
    {
        protected override void OnTriggerRound()
        {
            var legion = BattleSystem.MonsterLegion;
            // At least 1 HP: a max HP of 0 would make the summon unkillable.
            var hp = System.Math.Max(1, (int)(MonsterUnit.MaxHp * Data.value_1 / 100F));
            var cells = legion.EmptyNeighborCells(MonsterUnit.Line, MonsterUnit.Column, MonsterUnit.Size);
            var count = 0;
            foreach (var cell in cells.RandomEnumerator(Data.value_2))
            {
                if (!(legion.SpawnOne((uint)Data.target_1, hp, cell.y, cell.x) is MonsterUnit monster)) continue;
                monster.PlaySpawnDissolve();
                EffectUtils.PlaySummonEffect(monster.transform);
                count++;
            }
            if (count > 0) BattleSystem.AddSpawnMonsterHp(hp * count);
        }
    }
}
