namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// The monster, collider included, is scaled to value_1 percent while the feature is enabled.
    /// </summary>
    public class ShrinkFeature : MonsterFeature
    {
        protected override void OnEnable() => MonsterUnit.ScaleRate = Data.value_1 / 100F;

        // Release does not reset the scale, so a pooled monster gets it back here.
        protected override void OnDisable() => MonsterUnit.ScaleRate = 1;
    }
}
