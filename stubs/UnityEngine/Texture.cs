// Stand-in for the Unity engine: Texture, Texture2D, Cubemap and TextureFormat. A Texture2D holds
// its pixels in memory; nothing is uploaded or drawn.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }

        public TextureFormat format { get; private set; }

        private Color32[] Pixels => _pixels ?? (_pixels = new Color32[width * height]);

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                Pixels[y * width + x] = color;
            }
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void Apply()
        {
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = null;
            return true;
        }

        // Nothing is rendered, so the screen reads back as transparent black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.clear);
                }
            }
        }

        // Not a real image file: the raw RGBA bytes of the pixels, row by row.
        public byte[] EncodeToJPG()
        {
            byte[] bytes = new byte[Pixels.Length * 4];
            for (int i = 0; i < Pixels.Length; i++)
            {
                bytes[i * 4] = Pixels[i].r;
                bytes[i * 4 + 1] = Pixels[i].g;
                bytes[i * 4 + 2] = Pixels[i].b;
                bytes[i * 4 + 3] = Pixels[i].a;
            }
            return bytes;
        }
    }

    public class Cubemap : Texture
    {
    }
}
