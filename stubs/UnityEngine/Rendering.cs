// Stands in for Unity's rendering objects as holders of what was set (nothing is drawn): Renderer (reading
// `material` makes a per-renderer copy of the shared material once), SpriteRenderer, Material (float and texture
// scale properties kept by id), Shader (Find always finds: one Shader per name), Sprite, Texture, Texture2D (pixels
// kept; EncodeToPNG writes a real RGBA PNG), RenderTexture (a pixel holder; active) and TextMesh.
// Leaves out every other member: setting Renderer.material, GetFloat by id, Sprite.rect, Font, colours/keywords/
// passes of materials, sorting, bounds, mip maps, compression, pixel formats other than RGBA32, and texture loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material _material;
        [NonSerialized] private bool _ownMaterial;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => _material;
            set
            {
                _material = value;
                _ownMaterial = false;
            }
        }

        public Material material
        {
            get
            {
                if (!_ownMaterial && _material)
                {
                    // Unity appends " (Instance)" to the copy's name, but this stub keeps the
                    // shared material's name unchanged.
                    _material = new Material(_material);
                    _ownMaterial = true;
                }

                return _material;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public Vector2 size { get; set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        private readonly Dictionary<int, Vector2> _textureScales = new Dictionary<int, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _floats = new Dictionary<int, float>(source._floats);
            _textureScales = new Dictionary<int, Vector2>(source._textureScales);
        }

        public Shader shader { get; private set; }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value) => _floats[nameID] = value;

        /// <summary>
        /// This stub gives 0 for a property never set on this material, whereas Unity gives the
        /// shader's default value.
        /// </summary>
        public float GetFloat(string name) => _floats.TryGetValue(Shader.PropertyToID(name), out float value) ? value : 0f;

        public void SetTextureScale(int nameID, Vector2 value) => _textureScales[nameID] = value;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// This is always true in this stub, but in Unity it depends on whether the current
        /// graphics hardware can run the shader.
        /// </summary>
        public bool isSupported => true;

        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out var shader) || !shader)
            {
                _shaders[name] = shader = new Shader(name);
            }

            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                _ids[name] = id = _ids.Count + 1;
            }

            return id;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // This stub ignores rect and pivot, whereas Unity cuts the sprite from that rect of
            // the texture and places it around that pivot.
            return new Sprite { texture = texture, name = texture ? texture.name : "" };
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    // Pixels run row by row from the bottom left, as in Unity.
    public class Texture : Object
    {
        internal Color32[] _pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color32[width * height];
        }

        public int width { get; }

        public int height { get; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height)
        {
        }

        /// <summary>
        /// The format and mipChain arguments are ignored, so pixels are kept as Color32 with no mip
        /// levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height)
        {
        }

        /// <summary>
        /// This stub copies only as many colours as both arrays hold and leaves the rest, whereas
        /// Unity rejects an array smaller than the texture.
        /// </summary>
        public void SetPixels32(Color32[] colors) => Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));

        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        /// <summary>
        /// The body is empty because the pixel array is all there is, whereas Unity uploads the
        /// changed pixels to the GPU here.
        /// </summary>
        public void Apply()
        {
        }

        // Copies from RenderTexture.active; pixels outside either texture are left alone.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            if (!from)
            {
                // With no active render texture, Unity reads from the screen, but this stub copies
                // nothing.
                return;
            }

            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height && dx >= 0 && dy >= 0 && dx < width && dy < height)
                    {
                        _pixels[dy * width + dx] = from._pixels[sy * from.width + sx];
                    }
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                // PNG rows run from the top; each starts with filter type 0 (none).
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var p = _pixels[y * width + x];
                        row[1 + x * 4] = p.r;
                        row[2 + x * 4] = p.g;
                        row[3 + x * 4] = p.b;
                        row[4 + x * 4] = p.a;
                    }

                    z.Write(row, 0, row.Length);
                }
            }

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, (uint)width);
            BigEndian(header, 4, (uint)height);
            header[8] = 8; // bits per channel
            header[9] = 6; // RGBA
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", data.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var bytes = new byte[12 + data.Length];
            BigEndian(bytes, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                bytes[4 + i] = (byte)type[i];
            }

            data.CopyTo(bytes, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= bytes[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
            }

            BigEndian(bytes, 8 + data.Length, ~crc);
            png.Write(bytes, 0, bytes.Length);
        }

        private static void BigEndian(byte[] bytes, int at, uint value)
        {
            bytes[at] = (byte)(value >> 24);
            bytes[at + 1] = (byte)(value >> 16);
            bytes[at + 2] = (byte)(value >> 8);
            bytes[at + 3] = (byte)value;
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored, whereas Unity uses it for the depth buffer's bit count.
        /// </summary>
        public RenderTexture(int width, int height, int depth) : base(width, height)
        {
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; }

        public float characterSize { get; set; } = 1f;
    }
}
