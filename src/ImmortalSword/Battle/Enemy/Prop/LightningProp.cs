/*
 * Picks a random line or column when initialised. On trigger, it damages every monster along it by
 * value_1 percent of the sword's damage, with the matching hit effect and sound.
 */
using ImmortalSword.Media;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class LightningProp : BasicProp
  {
    private enum LightningType
    {
      Line,   // 横
      Column  // 竖
    }

    private readonly System.Collections.Generic.List<MonsterUnit> _list;
    private LightningType _type;

    public LightningProp()
    {
      _list = new System.Collections.Generic.List<MonsterUnit>();
    }

    protected override bool DelayRemove => true;

    /// <summary>
    /// The icon index is the enum value: 0 for Line and 1 for Column.
    /// </summary>
    public override int IconIndex => (int)_type;
    protected override void OnInitial()
    {
      // Each initialisation from the pool rolls again, with even odds.
      _type = Random.value < 0.5F
        ? LightningType.Line
        : LightningType.Column;
    }
    
    protected override void OnTrigger(Player.Sword sword)
    {
      var legion = BattleSystem.MonsterLegion;
      if (_type == LightningType.Line)
      {
        legion.GetLineMonsters(Unit.Line, _list);
        EffectUtils.PlayLineHit(Unit.Line);
      }
      else
      {
        legion.GetColumnMonsters(Unit.Line, Unit.Column, _list);
        EffectUtils.PlayColumnHit(Unit.Line, Unit.Column);
      }
      var fightingRule = BattleSystem.FightingRule;
      var damage = (int)(sword.Damage * Data.value_1 / 100F);
      foreach (var monster in _list)
      {
        fightingRule.HurtMonster(monster, damage);
      }
      AudioUtils.PlayLightningHit();
      // Cleared so the shared list does not carry monsters into the next trigger.
      _list.Clear();
    }
  }
}
