/*
 * On trigger, gives every sword the player currently has a Reinforce buff for round_time_1 rounds
 * with value_1, tagged with a fixed effect id.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Battle.Player;
using ImmortalSword.XLua.Data;
using SelmeTix.Time;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Prop
{
  public class ReinforceProp : BasicProp
  {
    private const int EffectId = 1104;

    protected override bool DelayRemove => false;

    protected override void OnTrigger(Sword sword)
    {
      var round = Data.round_time_1;
      var add = Data.value_1;
      var swords = BattleSystem.Immortal.AllSwords;
      for (int i = 0, max = swords.Count; i < max; ++i)
      {
        swords[i].AddBuff(BuffType.Reinforce, round, add, EffectId);
      }
    }
  }
}
