namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Shield; its behaviour is not written yet.
    /// </summary>
    public class ShieldFeature : MonsterFeature
    {
    }
}
