namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// Registered for FeatureType.Summon; it counts its rounds, and the effect is not written yet.
    /// </summary>
    public class SummonFeature : IntervalRoundsFeature
    {
        protected override void OnTriggerRound()
        {
        }
    }
}
