/*
 * When a combo lands, deals a share of the sword's damage to one other occupied cell next to the
 * sword's cell. Neighbors are tried in RandomEnumerator order and the combo's own monster is
 * skipped. The first one that HurtMonster accepts gets the chain effect and sound, and that ends
 * the search.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class ChainTask : ComboTask
    {
        public ChainTask(RuneEntity entity, TaskInfo info) : base(entity, info) { }

        protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {
            Vector3 pos = sword.Position;
            Legion.GetCell(pos, out int row, out int col);
            UnitBoard.FilledSlotList cells = Legion.FilledNeighborCells(row, col, 1);
            int count = cells.Count;
            if (count == 0)
            {
                return;
            }
            // Rounds up, so Damage 7 with Argument 30 gives 2.1, then 3; a positive product never
            // rounds down to 0.
            int damage = Mathf.CeilToInt(sword.Damage * Info.Argument / 100f);
            foreach (Vector2Int cell in cells.RandomEnumerator(count))
            {
                MonsterUnit target = Legion.GetMonster(cell.y, cell.x);
                if (target == monster)
                {
                    continue;
                }
                if (FightingRule.HurtMonster(target, damage))
                {
                    Vector2 target_pos = Legion.CellPosition(cell.y, cell.x, 1);
                    EffectUtils.PlayChainHit(pos, target_pos);
                    AudioUtils.PlayChainHit();
                    return;
                }
            }
        }
    }
}
