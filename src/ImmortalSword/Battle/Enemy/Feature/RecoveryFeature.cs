/*
 * Every interval it heals the monster by value_1 percent of max HP, rounded up, and shows the
 * amount with a heal effect and sound.
 */
using ImmortalSword.Battle.Buff;
using ImmortalSword.Media;
using ImmortalSword.Battle.Damage;
using UnityEngine;

namespace ImmortalSword.Battle.Enemy.Feature
{
  public class RecoveryFeature : IntervalRoundsFeature
  {
    protected override ITriggerRule TriggerRule => PresetTrigger.RoundTrigger;

    protected override void OnTriggerRound()
    {
      var percent = Data.value_1 / 100F;
      var add = Mathf.CeilToInt(MonsterUnit.MaxHp * percent);
      // The number displayed is the value AddHp returns, not the requested amount.
      add = MonsterUnit.AddHp(add, false);
      
      BattleSystem.DamageFactory.Display(
        NumberType.Treat,
        add,
        MonsterUnit.Position
      );
      EffectUtils.PlayHealEffect(MonsterUnit.transform,MonsterUnit.Size);
      Audio.PlaySound(80);
    }
  }
}
