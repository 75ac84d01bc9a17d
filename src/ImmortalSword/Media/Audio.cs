using ImmortalSword.Asset;
using ImmortalSword.Data;
using UnityEngine;

namespace ImmortalSword.Media
{
    /// <summary>
    /// Music, sounds and voices by id, their clips loaded from the asset paths in Repository.Sound. The music
    /// loops on its own source, silent while music is off; sounds and voices are one-shots on a second
    /// source. An id with no row or clip plays nothing.
    /// </summary>
    public static class Audio
    {
        private static AudioSource _music;
        private static AudioSource _sound;
        private static bool _musicOn = true;

        public static float MusicVolume
        {
            get => MusicSource.volume;
            set => MusicSource.volume = value;
        }

        public static float SoundVolume { get; set; } = 1f;
        public static float VoiceVolume { get; set; } = 1f;
        public static bool SoundOn { get; set; } = true;

        /// <summary>
        /// Off stops the music; back on, the current music starts again.
        /// </summary>
        public static bool MusicOn
        {
            get => _musicOn;
            set
            {
                if (_musicOn != value)
                {
                    _musicOn = value;
                    Restart();
                }
            }
        }

        // Made on first use and kept across scenes. The sounds have their own source, so that pausing or
        // stopping the music leaves them.
        private static AudioSource MusicSource => _music ? _music : (_music = NewSource("Music", true));
        private static AudioSource SoundSource => _sound ? _sound : (_sound = NewSource("Sound", false));

        public static void PlayMusic(uint id)
        {
            MusicSource.clip = LoadClip(id);
            Restart();
        }

        public static void StopMusic()
        {
            MusicSource.Stop();
            MusicSource.clip = null;
        }

        public static void PauseMusic()
        {
            MusicSource.Pause();
        }

        public static void ResumeMusic()
        {
            MusicSource.UnPause();
        }

        /// <summary>
        /// Ignored while sounds are off.
        /// </summary>
        public static void PlaySound(uint id, SoundLayer layer = SoundLayer.Default)
        {
            PlayOneShot(id, SoundVolume);
        }

        /// <summary>
        /// Voices follow the sound switch.
        /// </summary>
        public static void PlayVoice(uint id)
        {
            PlayOneShot(id, VoiceVolume);
        }

        private static void PlayOneShot(uint id, float volume)
        {
            var clip = SoundOn ? LoadClip(id) : null;
            if (clip != null)
            {
                SoundSource.PlayOneShot(clip, volume);
            }
        }

        // Plays the current music from its start, or stops it while music is off.
        private static void Restart()
        {
            if (_musicOn)
            {
                MusicSource.Play();
            }
            else
            {
                MusicSource.Stop();
            }
        }

        private static AudioClip LoadClip(uint id)
        {
            var path = Repository.Sound.Get(id);
            return string.IsNullOrEmpty(path) ? null : Loader.LoadAudioClip(path, null).Value;
        }

        private static AudioSource NewSource(string name, bool loop)
        {
            var go = new GameObject(name);
            Object.DontDestroyOnLoad(go);
            var source = go.AddComponent<AudioSource>();
            source.loop = loop;
            return source;
        }
    }
}
