using System;

namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// How the hero's swords circle it: seconds per turn, radius in world units, seconds between
    /// two launches.
    /// </summary>
    [Serializable]
    public class ImmortalConfig
    {
        public float SurroundPeriod = 2f;
        public float SwordSurroundRadius = 0.8f;
        public float EmitInterval = 0.1f;
    }
}
