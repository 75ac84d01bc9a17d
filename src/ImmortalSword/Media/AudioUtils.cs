namespace ImmortalSword.Media
{
    /// <summary>
    /// The battle's fixed sounds; the ids are rows of the Lua sound table.
    /// </summary>
    public static class AudioUtils
    {
        public static void PlayGameOver(bool win) => Audio.PlaySound(win ? 60u : 61u);
        public static void PlaySwordHit() => Audio.PlaySound(62);
        public static void PlaySwordDefenseHit() => Audio.PlaySound(63);
        public static void PlaySwordWeaknessHit() => Audio.PlaySound(64);
        public static void PlayDeath() => Audio.PlaySound(65);
        public static void PlayDevour() => Audio.PlaySound(66);
        public static void PlayLightningHit() => Audio.PlaySound(67);
        public static void PlayFireTrigger() => Audio.PlaySound(68);
        public static void PlayTornadoTrigger() => Audio.PlaySound(69);
        // One sound for a single sword coming back, another for several.
        public static void PlayRecycleSwords(int count) => Audio.PlaySound(count > 1 ? 71u : 70u);
        public static void PlaySwordEmit() => Audio.PlaySound(72);
        public static void PlayMirrorHit() => Audio.PlaySound(73);
        public static void PlayChainHit() => Audio.PlaySound(74);
        public static void PlayFatalHit() => Audio.PlaySound(75);
        public static void PlayFrozen() => Audio.PlaySound(76);
    }
}
