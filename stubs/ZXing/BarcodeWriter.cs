// Stands in for the non-generic ZXing.BarcodeWriter of ZXing's Unity build, over the NuGet package ZXing.Net: a
// BarcodeWriter<Color32[]> whose renderer turns the BitMatrix into black and white pixels, alpha 255, row by row
// from the bottom (row 0 is the matrix's last row), as Texture2D.SetPixels32 expects. The array is the matrix's size,
// which can exceed the requested Width/Height when those are too small for the code.
// Leaves out the Unity build's other members (Color32Renderer's Foreground/Background, Decode helpers).
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Color32Renderer();
        }

        private sealed class Color32Renderer : IBarcodeRenderer<Color32[]>
        {
            private static readonly Color32 Black = new Color32(0, 0, 0, 255);
            private static readonly Color32 White = new Color32(255, 255, 255, 255);

            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content)
            {
                return Render(matrix, format, content, null);
            }

            public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
            {
                int width = matrix.Width, height = matrix.Height;
                var pixels = new Color32[width * height];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        pixels[y * width + x] = matrix[x, height - 1 - y] ? Black : White;
                    }
                }

                return pixels;
            }
        }
    }
}
