namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.ReviveEgg; its behaviour is not written yet.
    /// </summary>
    public class ReviveEggFeature : MonsterFeature
    {
    }
}
