// Stands in for FairyGUI's DisplayObject painting mode (this project's fork: the one-argument
// EnterPaintingMode), NGraphics, NTexture, ShaderConfig (with the fork's imageWaveShader), BaseFont and
// FontManager.
// Leaves out: the display tree, meshes, batching, hit areas, filters and every drawing; painting mode gives a
// blank RenderTexture of the owner's size; fonts are named holders.
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
    public class DisplayObject
    {
        private readonly GObject _owner;
        private int _paintingFlags;

        internal DisplayObject(GObject owner) => _owner = owner;

        /// <summary>
        /// Holds the painting texture between EnterPaintingMode and the last LeavePaintingMode.
        /// </summary>
        public NGraphics paintingGraphics { get; private set; }

        /// <summary>
        /// requestorId is a bit; painting lasts while any requestor's bit is set. The first request
        /// makes a RenderTexture of the owner's size in screen pixels.
        /// </summary>
        public void EnterPaintingMode(int requestorId)
        {
            if (_paintingFlags == 0)
            {
                int w = System.Math.Max(1, Mathf.CeilToInt(_owner.width * GRoot.contentScaleFactor));
                int h = System.Math.Max(1, Mathf.CeilToInt(_owner.height * GRoot.contentScaleFactor));
                paintingGraphics ??= new NGraphics();
                paintingGraphics.texture = new NTexture(new RenderTexture(w, h, 24));
            }
            _paintingFlags |= requestorId;
        }

        /// <summary>
        /// When the last requestor leaves, the graphics drop the texture; whoever read it keeps it.
        /// </summary>
        public void LeavePaintingMode(int requestorId)
        {
            if (_paintingFlags != 0 && (_paintingFlags &= ~requestorId) == 0)
            {
                paintingGraphics.texture = null;
            }
        }
    }

    public class NGraphics
    {
        public NTexture texture { get; set; }
    }

    public class NTexture
    {
        public NTexture(Texture texture)
        {
            nativeTexture = texture;
            uvRect = new Rect(0, 0, 1, 1);
        }

        public Texture nativeTexture { get; private set; }

        public Rect uvRect { get; private set; }
    }

    public static class ShaderConfig
    {
        // Added by this project's fork: the shader of the HP bar's wave fill.
        public static string imageWaveShader = "FairyGUI/ImageWave";

        public static Shader GetShader(string shaderName) => Shader.Find(shaderName);
    }

    public class BaseFont
    {
        public string name;
    }

    public static class FontManager
    {
        private static readonly Dictionary<string, BaseFont> _fonts = new Dictionary<string, BaseFont>();

        /// <summary>
        /// Makes the font reachable by its own name and, when given, by the alias.
        /// </summary>
        public static void RegisterFont(BaseFont font, string alias = null)
        {
            _fonts[font.name] = font;
            if (alias != null)
            {
                _fonts[alias] = font;
            }
        }

        /// <summary>
        /// The font registered under the name; a name seen for the first time gets a new font.
        /// </summary>
        public static BaseFont GetFont(string fontName)
        {
            if (!_fonts.TryGetValue(fontName, out BaseFont font))
            {
                _fonts[fontName] = font = new BaseFont { name = fontName };
            }
            return font;
        }
    }
}
