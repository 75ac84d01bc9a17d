/*
 * On trigger, gives every neighbouring monster a Burn buff for round_time_1 rounds with value_1 as
 * its value, then plays the fire sound.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Media;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class FireProp : BasicProp
  {
    protected override bool DelayRemove => false;

    protected override void OnTrigger(Player.Sword sword)
    {
      var legion = BattleSystem.MonsterLegion;
      var round = Data.round_time_1;
      var value = Data.value_1;
      foreach (var monster in legion.NeighborMonsters(Unit.Line, Unit.Column, Unit.Size))
      {
        monster.AddBuff(BuffType.Burn, round, value);
      }
      AudioUtils.PlayFireTrigger();
    }
  }
}
