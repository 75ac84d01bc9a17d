/*
 * On trigger, announces a DarkCloud buff lasting round_time_1 rounds at the prop's screen position
 * and adds it to the player, with the prop's info id as the icon index.
 */
using ImmortalSword.Battle.Player;
using ImmortalSword.Battle.Buff;
using ImmortalSword.Media;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using UnityEngine;
using UnityEngine.UI;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class DarkCloudProp : BasicProp
  {
    protected override bool DelayRemove => false;

    protected override void OnTrigger(Sword sword)
    {
      var round = Data.round_time_1;
      var iconIndex = (int)Unit.Info.id;
      var cam = Camera.main;
      // Without a main camera, the world position is passed on unconverted.
      var screenPos = cam != null
        ? cam.WorldToScreenPoint(Unit.Position)
        : Unit.Position;
      BattleSystem.OnBuffEnable(iconIndex, round, screenPos);
      BattleSystem.Immortal.AddBuff(BuffType.DarkCloud, round, 0, iconIndex);
    }
  }
}
