/*
 * On trigger, shows the buff notice at the prop's screen position, or its world position without a
 * main camera, and adds ReinforceNormal for round_time_1 rounds with value_1 to the player.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Player;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class ReinforceNormalProp : BasicProp
  {
    protected override bool DelayRemove => false;

    protected override void OnTrigger(Sword sword)
    {
      var round = Data.round_time_1;
      var add = Data.value_1;
      var iconIndex = (int)Unit.Info.id;
      var cam = Camera.main;
      var screenPos = cam != null
        ? cam.WorldToScreenPoint(Unit.Position)
        : Unit.Position;
      BattleSystem.OnBuffEnable(iconIndex, round, screenPos);
      BattleSystem.Immortal.AddBuff(BuffType.ReinforceNormal, round, add, iconIndex);
    }
  }
}
