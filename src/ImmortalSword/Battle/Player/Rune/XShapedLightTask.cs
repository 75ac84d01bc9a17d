/*
 * On each combo, damages every monster on the X pattern through the sword's cell except the combo
 * target, then plays the X-shaped light effect and the chain-hit sound.
 */
using ImmortalSword.Battle.Enemy;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Player.Rune
{
	public class XShapedLightTask : ComboTask
	{
		public XShapedLightTask(RuneEntity entity, TaskInfo info) : base(entity, info)
		{
		}

		protected override void OnAchieveCombo(Sword sword, MonsterUnit monster)
		{
			Legion.GetCell(sword.Position, out var column, out var row);
			var monsters = Legion.XMonsters(column, row);
			// For example, sword damage 37 with Argument 30 gives ceil(11.1) = 12.
			var damage = Mathf.CeilToInt(sword.Damage * Info.Argument / 100f);
			foreach (var uhit in monsters)
			{
				if (uhit == monster) continue;
				FightingRule.HurtMonster(uhit, damage);
			}
			var lineSize = Legion.CellSize;
			var bscale = new Vector2(lineSize.x * 0.5f, lineSize.y);
			// The second arm mirrors the first by negating x.
			var cscale = new Vector2(-bscale.x, bscale.y);
			EffectUtils.PlayXShapedLightHit(column, row, cscale, bscale);
			AudioUtils.PlayChainHit();
		}
	}
}
