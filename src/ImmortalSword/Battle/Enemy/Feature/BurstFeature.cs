/*
 * When the monster is dying, the legion replaces it with the monster id held in value_1, at this
 * monster's full max HP.
 */
namespace ImmortalSword.Battle.Enemy.Feature
{
  public class BurstFeature : MonsterFeature
  {
    protected override ITriggerRule TriggerRule => PresetTrigger.DyingTrigger;

    protected override void OnTrigger()
    {
      var monsterId = (uint)Data.value_1;
      BattleSystem.MonsterLegion.ReplaceUnit(MonsterUnit, monsterId, MonsterUnit.MaxHp);
    }
  }
}
