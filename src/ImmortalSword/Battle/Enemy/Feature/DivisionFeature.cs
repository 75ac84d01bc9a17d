/*
 * When dying, asks the legion to split this monster using target_1, each part at value_1 percent
 * of max HP, truncated; e.g. 50 of 1000 gives 500.
 */
namespace ImmortalSword.Battle.Enemy.Feature
{
  public class DivisionFeature : MonsterFeature
  {
    protected override ITriggerRule TriggerRule => PresetTrigger.DyingTrigger;

    protected override void OnTrigger()
    {
      var hp = (int)(MonsterUnit.MaxHp * Data.value_1 / 100F);
      BattleSystem.MonsterLegion.SplitMonster(MonsterUnit, (uint)Data.target_1, hp);
    }
  }
}
