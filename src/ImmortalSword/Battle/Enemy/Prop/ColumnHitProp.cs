/*
 * When a sword triggers it, damages every monster in this prop's column by value_1 percent of the
 * sword's damage, then plays the column hit effect and sound.
 */
using SelmeTix.Time;
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class ColumnHitProp : BasicProp
  {
    private readonly System.Collections.Generic.List<MonsterUnit> _list;

    public ColumnHitProp()
    {
      _list = new System.Collections.Generic.List<MonsterUnit>();
    }

    protected override bool DelayRemove => true;

    protected override void OnTrigger(Sword sword)
    {
      BattleSystem.MonsterLegion.GetColumnMonsters(
        Unit.Line,
        Unit.Column,
        _list
      );
      var fightingRule = BattleSystem.FightingRule;
      // Truncated toward zero: 150 percent of 25 damage gives 37.
      var damage = (int)(sword.Damage * Data.value_1 / 100F);
      foreach (var monster in _list)
      {
        fightingRule.HurtMonster(monster, damage);
      }
      EffectUtils.PlayColumnHit(Unit.Line, Unit.Column);
      AudioUtils.PlayLightningHit();
      // The reused list is cleared so the next trigger starts empty.
      _list.Clear();
    }
  }
}
