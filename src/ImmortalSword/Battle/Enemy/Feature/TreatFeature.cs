namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Treat; it counts its rounds, and the effect is not written yet.
    /// </summary>
    public class TreatFeature : IntervalRoundsFeature
    {
        protected override void OnTriggerRound()
        {
        }
    }
}
