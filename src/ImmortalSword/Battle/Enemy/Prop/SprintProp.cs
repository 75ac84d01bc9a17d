/*
 * On trigger, shows the buff notice at the prop's screen position and gives the player a Sprint
 * buff for round_time_1 rounds, with 0 as its value and the info id as icon.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Player;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class SprintProp : BasicProp
  {
    protected override bool DelayRemove => false;

    protected override void OnTrigger(Sword sword)
    {
      var round = Data.round_time_1;
      var iconIndex = (int)Unit.Info.id;
      var cam = Camera.main;
      var screenPos = cam != null
        ? cam.WorldToScreenPoint(Unit.Position)
        : Unit.Position;
      BattleSystem.OnBuffEnable(iconIndex, round, screenPos);
      BattleSystem.Immortal.AddBuff(BuffType.Sprint, round, 0, iconIndex);
    }
  }
}
