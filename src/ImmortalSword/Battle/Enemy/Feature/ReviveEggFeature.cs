namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// A dying monster (size 2 or more) leaves in its cell an egg of id target_1 with value_1 HP,
    /// which keeps the monster's max HP as its parent HP.
    /// </summary>
    public class ReviveEggFeature : MonsterFeature
    {
        protected override ITriggerRule TriggerRule => PresetTrigger.DyingTrigger;

        protected override void OnTrigger()
        {
            var egg = BattleSystem.MonsterLegion.CreateReviveEgg(MonsterUnit, (uint)Data.target_1, Data.value_1);
            egg?.SetParentHp(MonsterUnit.MaxHp);
        }
    }
}
