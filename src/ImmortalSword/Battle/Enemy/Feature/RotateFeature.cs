namespace ImmortalSword.Battle.Enemy.Feature
{
    /// <summary>
    /// The monster's border keeps turning while the feature is enabled. It shares the cyclone
    /// count, so a Cyclone halo ending does not stop it.
    /// </summary>
    public class RotateFeature : MonsterFeature
    {
        private bool _rotating;

        protected override void OnEnable() => SetRotating(true);

        protected override void OnDisable() => SetRotating(false);

        // Release calls OnDisable even when already disabled, so the count must stay paired.
        private void SetRotating(bool rotating)
        {
            if (_rotating == rotating) return;
            _rotating = rotating;
            if (rotating) MonsterUnit.AddCyclone();
            else MonsterUnit.RemoveCyclone();
        }
    }
}
