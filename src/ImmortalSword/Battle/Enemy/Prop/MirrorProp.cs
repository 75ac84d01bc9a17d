/*
 * On trigger, adds value_1 of extra mirror HP to the player, whichever sword hit it.
 */
using ImmortalSword.Battle.Player;
using ImmortalSword.Media;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class MirrorProp : BasicProp
  {
    protected override bool DelayRemove => false;

    protected override void OnTrigger(Sword sword)
    {
      BattleSystem.Immortal.AddExtraMirrorHp(Data.value_1);
    }
  }
}
