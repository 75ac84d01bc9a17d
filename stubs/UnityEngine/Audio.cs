// Stands in for UnityEngine.AudioClip, AudioType and AudioSource: a clip is a holder of its header values (frequency,
// samples, length in seconds), read from a PCM WAV file's "fmt " and "data" chunks or given to Create. A source holds
// its clip, volume, loop and play state (Play needs a clip; a paused source is not playing until UnPause) and the
// last one-shot it was given. Nothing is played or decoded.
// Leaves out channels (Create drops them), GetData/SetData, load state, every format but WAV, and the source's time,
// pitch, spatial settings, mixer output and the end of a clip that does not loop.
using System;
using System.Text;

namespace UnityEngine
{
    public enum AudioType
    {
        WAV = 20
    }

    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public int frequency { get; private set; }

        /// <summary>Samples per channel.</summary>
        public int samples { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, frequency = frequency, samples = lengthSamples };
        }

        /// <summary>Null when the bytes are not a RIFF/WAVE file with a fmt and a data chunk.</summary>
        internal static AudioClip FromWav(byte[] b, string name)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return null;
            }

            int frequency = 0, blockAlign = 0;
            for (int at = 12; at + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, at, 4);
                int size = BitConverter.ToInt32(b, at + 4);
                if (size < 0)
                {
                    return null;
                }

                if (id == "fmt " && at + 24 <= b.Length)
                {
                    frequency = BitConverter.ToInt32(b, at + 12);
                    blockAlign = BitConverter.ToUInt16(b, at + 20);
                }
                else if (id == "data" && blockAlign > 0)
                {
                    // A truncated body counts the samples it holds.
                    int bytes = Math.Min(size, b.Length - at - 8);
                    return new AudioClip { name = name ?? "", frequency = frequency, samples = bytes / blockAlign };
                }

                at += 8 + size + (size & 1);
            }

            return null;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool _paused;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying { get; private set; }

        /// <summary>Not a Unity API: the last clip given to PlayOneShot and its volume scale.</summary>
        public (AudioClip clip, float volumeScale) lastOneShot { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            _paused = false;
        }

        public void Stop()
        {
            isPlaying = _paused = false;
        }

        public void Pause()
        {
            _paused |= isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying |= _paused;
            _paused = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            lastOneShot = (clip, volumeScale);
        }
    }
}
