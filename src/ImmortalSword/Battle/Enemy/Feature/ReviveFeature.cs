namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Revive; its behaviour is not written yet.
    /// </summary>
    public class ReviveFeature : MonsterFeature
    {
    }
}
