using System;

namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// Sword flight values: lengths in world units, speeds in units (or degrees) per second.
    /// </summary>
    [Serializable]
    public class SwordConfig
    {
        public float radius = 0.2f;
        public float emitScale = 1f;
        public float scaleDuration = 0.2f;
        public float trailTime = 0.2f;
        public float emitSpeed = 20f;
        public float bezierFactor1 = 0.3f;
        public float bezierFactor2 = 0.5f;
        public float recycleAngleSpeed = 360f;
        public float recycleSlowdown = 20f;
        public float recycleMinSpeed = 10f;
        public float runeTriggerInterval = 0.3f;
    }
}
