using ImmortalSword.Data;

namespace ImmortalSword.Media
{
    /// <summary>
    /// Music, sounds and voices by id, resolved to asset paths through Repository.Sound. No sound
    /// device is driven: this holds what is playing and the player's settings.
    /// </summary>
    public static class Audio
    {
        public static float MusicVolume { get; set; } = 1f;
        public static float SoundVolume { get; set; } = 1f;
        public static float VoiceVolume { get; set; } = 1f;
        public static bool MusicOn { get; set; } = true;
        public static bool SoundOn { get; set; } = true;

        // Path of the current music, null when none.
        public static string Music { get; private set; }
        public static bool MusicPaused { get; private set; }
        // Paths of the last sound and voice that were played.
        public static string LastSound { get; private set; }
        public static string LastVoice { get; private set; }

        public static void PlayMusic(uint id)
        {
            Music = Repository.Sound.Get(id);
            MusicPaused = false;
        }

        public static void StopMusic()
        {
            Music = null;
            MusicPaused = false;
        }

        public static void PauseMusic()
        {
            MusicPaused = Music != null;
        }

        public static void ResumeMusic()
        {
            MusicPaused = false;
        }

        /// <summary>
        /// Ignored while sounds are off.
        /// </summary>
        public static void PlaySound(uint id, SoundLayer layer = SoundLayer.Default)
        {
            if (SoundOn)
            {
                LastSound = Repository.Sound.Get(id);
            }
        }

        /// <summary>
        /// Voices follow the sound switch.
        /// </summary>
        public static void PlayVoice(uint id)
        {
            if (SoundOn)
            {
                LastVoice = Repository.Sound.Get(id);
            }
        }
    }
}
