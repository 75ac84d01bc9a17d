// Stands in for UnityEngine.Networking's download handlers: DownloadHandler (data, text), DownloadHandlerBuffer,
// DownloadHandlerFile (writes the body to its path, creating the folder; no raw data access, as in Unity),
// DownloadHandlerTexture (a Texture2D sized from the PNG or JPEG header; the pixels are not decoded, the bytes stay
// in data), DownloadHandlerAssetBundle (the body read as a zipped bundle, named by the URL's last segment; a nonzero
// crc must equal the CRC-32 of the body, else an error is logged and no bundle is loaded; 0 skips the check) and
// DownloadHandlerAudioClip (an AudioClip from a WAV body's header: frequency, samples, length).
// The body arrives on the request's background task; the Unity objects are made on first access, on the caller's
// thread. Leaves out streaming (ReceiveData overrides), progress, hash checks, compressed/streamed audio and
// every other audio format.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        private byte[] _body;

        public byte[] data => GetData();

        public string text
        {
            get
            {
                var bytes = GetData();
                return bytes == null ? null : Encoding.UTF8.GetString(bytes);
            }
        }

        protected virtual byte[] GetData() => _body;

        internal virtual void Receive(byte[] body) => _body = body;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;

        public DownloadHandlerFile(string path)
        {
            _path = path;
        }

        protected override byte[] GetData() => throw new NotSupportedException("Raw data access is not supported");

        internal override void Receive(byte[] body)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(_path));
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(_path, body);
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        public DownloadHandlerTexture(bool readable)
        {
        }

        /// <summary>Null when the body is not a PNG or JPEG.</summary>
        public Texture2D texture
        {
            get
            {
                var bytes = data;
                if (_texture is null && bytes != null && ImageSize(bytes, out int width, out int height))
                {
                    _texture = new Texture2D(width, height);
                }

                return _texture;
            }
        }

        private static bool ImageSize(byte[] b, out int width, out int height)
        {
            width = height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P' && b[2] == (byte)'N' && b[3] == (byte)'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return width > 0 && height > 0;
            }

            // JPEG: walk the segments up to a start-of-frame marker (C0-CF but C4, C8, CC), which holds the size.
            bool jpeg = b.Length > 3 && b[0] == 0xFF && b[1] == 0xD8;
            for (int i = 2; jpeg && i + 8 < b.Length;)
            {
                if (b[i] != 0xFF)
                {
                    return false;
                }

                int marker = b[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return width > 0 && height > 0;
                }

                i += 2 + (b[i + 2] << 8 | b[i + 3]);
            }

            return false;
        }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string _name;
        private readonly uint _crc;
        private AssetBundle _bundle;
        private bool _loaded;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            _name = url == null ? "" : Path.GetFileName(url.Split('?', '#')[0]);
            _crc = crc;
        }

        public AssetBundle assetBundle
        {
            get
            {
                var bytes = data;
                if (!_loaded && bytes != null)
                {
                    _loaded = true;
                    uint crc = System.IO.Hashing.Crc32.HashToUInt32(bytes);
                    if (_crc != 0 && crc != _crc)
                    {
                        Debug.LogError("CRC Mismatch. Provided " + _crc.ToString("x") + ", calculated " + crc.ToString("x") + " from data. Will not load AssetBundle '" + _name + "'");
                        return null;
                    }

                    _bundle = AssetBundle.LoadFromMemory(bytes, _name);
                }

                return _bundle;
            }
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string _url;
        private readonly AudioType _type;
        private AudioClip _clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            _url = url;
            _type = audioType;
        }

        public AudioClip audioClip
        {
            get
            {
                var bytes = data;
                if (_clip is null && bytes != null)
                {
                    _clip = _type == AudioType.WAV ? AudioClip.FromWav(bytes, Path.GetFileNameWithoutExtension(_url)) : null;
                    if (_clip is null)
                    {
                        Debug.LogError("Cannot create an AudioClip from \"" + _url + "\" (the stand-in reads WAV only)");
                    }
                }

                return _clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerAudioClip;
            if (handler == null)
            {
                throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerAudioClip");
            }

            return handler.audioClip;
        }
    }
}
