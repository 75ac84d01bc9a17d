namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Shrink; its behaviour is not written yet.
    /// </summary>
    public class ShrinkFeature : MonsterFeature
    {
    }
}
