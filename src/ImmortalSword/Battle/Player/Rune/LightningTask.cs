/*
 * On each combo, every other monster in the sword's line and then in its column is hurt by
 * Info.Argument percent of the sword's damage, rounded up.
 */
using System.Collections.Generic;
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
    public class LightningTask : ComboTask
    {
        private readonly List<MonsterUnit> _list;

        public LightningTask(RuneEntity entity, TaskInfo info) : base(entity, info)
        {
            _list = new List<MonsterUnit>();
        }

        protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
        {
            // For example, damage 25 with Argument 150 gives 37.5, which rounds up to 38.
            var damage = Mathf.CeilToInt(sword.Damage * Info.Argument / 100f);
            Legion.GetCell(sword.Position, out var ln, out var col);
            Legion.GetLineMonsters(ln, _list);
            EffectUtils.PlayLineHit(ln);
            foreach (var m in _list)
            {
                if (m != monster)
                    FightingRule.HurtMonster(m, damage);
            }
            // Emptied after the line pass so the column query starts from an empty list.
            _list.Clear();
            
            Legion.GetColumnMonsters(ln, col, _list);
            EffectUtils.PlayColumnHit(ln, col);
            
            foreach (var m in _list)
            {
                if (m != monster)
                    FightingRule.HurtMonster(m, damage);
            }
            _list.Clear();
            
            AudioUtils.PlayLightningHit();
        }
    }
}
