namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Suck; its behaviour is not written yet.
    /// </summary>
    public class SuckFeature : MonsterFeature
    {
    }
}
