/*
 * On a combo, puts Burn for Info.PersistRounds rounds with Info.Argument on each monster within
 * one cell of the sword and on the combo's own monster, then plays the fire sound.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class FireTask : ComboTask
    {
        public FireTask(RuneEntity entity, TaskInfo info) : base(entity, info) { }

        protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {
            Legion.GetCell(sword.Position, out int row, out int col);
            foreach (MonsterUnit unit in Legion.NeighborMonsters(row, col, 1))
            {
                // The combo monster is skipped here and burned once below, so it gets a single
                // Burn call even when it sits among the neighbors.
                if (unit != monster)
                {
                    unit.AddBuff(BuffType.Burn, Info.PersistRounds, Info.Argument);
                }
            }
            monster.AddBuff(BuffType.Burn, Info.PersistRounds, Info.Argument);
            AudioUtils.PlayFireTrigger();
        }
    }
}
