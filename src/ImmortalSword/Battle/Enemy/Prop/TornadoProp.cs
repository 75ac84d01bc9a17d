/*
 * On trigger, damages each neighbouring monster by value_1 percent of that monster's own max HP,
 * then plays a fixed effect at the prop and the tornado sound.
 */
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class TornadoProp : BasicProp
  {
    private const int EffectId = 1310;

    protected override bool DelayRemove => false;

    protected override void OnTrigger(Player.Sword sword)
    {
      var fightingRule = BattleSystem.FightingRule;
      var percent = Data.value_1 / 100F;
      var list = BattleSystem.MonsterLegion.NeighborMonsters(Unit.Line, Unit.Column, Unit.Size);
      foreach (var monster in list)
      {
        // Truncated per monster: 10 percent of 455 max HP deals 45.
        var hurt = (int)(monster.MaxHp * percent);
        fightingRule.HurtMonster(monster, hurt);
      }
      EffectUtils.PlayOnEffectLayer(EffectId, Unit.Position);
      AudioUtils.PlayTornadoTrigger();
    }
  }
}
