namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Rotate; its behaviour is not written yet.
    /// </summary>
    public class RotateFeature : MonsterFeature
    {
    }
}
