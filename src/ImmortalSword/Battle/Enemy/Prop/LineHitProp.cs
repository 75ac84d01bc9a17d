/*
 * On trigger, damages every monster in this prop's line by value_1 percent of the sword's damage,
 * truncated to an int, then plays the line hit effect and sound.
 */
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class LineHitProp : BasicProp
  {
    private readonly System.Collections.Generic.List<MonsterUnit> _list;

    public LineHitProp()
    {
      _list = new System.Collections.Generic.List<MonsterUnit>();
    }

    protected override bool DelayRemove => true;


    protected override void OnTrigger(Sword sword)
    {
      BattleSystem.MonsterLegion.GetLineMonsters(
        Unit.Line,
        _list
      );
      var fightingRule = BattleSystem.FightingRule;
      var damage = (int)(sword.Damage * Data.value_1 / 100F);
      foreach (var monster in _list)
      {
        fightingRule.HurtMonster(monster, damage);
      }
      EffectUtils.PlayLineHit(Unit.Line);
      AudioUtils.PlayLightningHit();
      // Empties the reused list so the same monsters are not hit again on the next trigger.
      _list.Clear();
    }
  }
}
