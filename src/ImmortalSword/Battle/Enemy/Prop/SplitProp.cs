/*
 * On trigger, splits a non-copy sword with value_1 turned into a percent factor, e.g. 50 becomes
 * 0.5; copies pass through unsplit.
 */
using ImmortalSword.Battle.Player;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class SplitProp : BasicProp
  {
    protected override bool DelayRemove => true;

    protected override void OnTrigger(Sword sword)
    {
      if (!sword.IsCopy)
      {
        var multi = Data.value_1 / 100F;
        BattleSystem.Immortal.SplitSword(sword, multi);
      }
    }
  }
}
