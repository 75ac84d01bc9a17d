// Stands in for UnityEngine.AudioClip and AudioType: a clip is a holder of its header values (frequency, samples,
// length in seconds), read from a PCM WAV file's "fmt " and "data" chunks. Nothing is played or decoded.
// Leaves out channels, GetData/SetData, Create, load state and every format but WAV.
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
}
