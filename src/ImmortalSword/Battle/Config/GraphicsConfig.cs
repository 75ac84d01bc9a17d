namespace ImmortalSword.Battle.Config
{
    /// <summary>
    /// The player's graphics switches, set from Lua; everything is on until Lua turns it off.
    /// </summary>
    public class GraphicsConfig
    {
        public bool HitEnable { get; set; } = true;
        public bool HitShakeEnable { get; set; } = true;
        public bool SwordLightEnable { get; set; } = true;
        public bool HitColorEnable { get; set; } = true;
        public bool BloodEnable { get; set; } = true;
        public bool DeadEffectEnable { get; set; } = true;
        public bool BloomEffect { get; set; } = true;
        public bool AlphaEffect { get; set; } = true;
    }
}
