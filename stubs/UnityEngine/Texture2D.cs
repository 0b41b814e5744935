// Stand-in for the Unity engine, written for this project: Texture2D (pixels held in memory, PNG load and encode) and TextureFormat.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        private readonly int _width;
        private readonly int _height;
        // Row-major, row 0 at the bottom, as Unity's GetPixels/SetPixels order them.
        private readonly Color[] _pixels;

        // The format and mipmap flag change nothing here: pixels are kept as Color.
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _width = width;
            _height = height;
            _pixels = new Color[width * height];
            name = "";
        }

        public override int width
        {
            get { return _width; }
        }

        public override int height
        {
            get { return _height; }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= _width || y >= _height)
                return;
            _pixels[y * _width + x] = color;
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        // The block (x, y, blockWidth, blockHeight) from colors, row-major from its bottom row.
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int row = 0; row < blockHeight; row++)
                Array.Copy(colors, row * blockWidth, _pixels, (y + row) * _width + x, blockWidth);
        }

        // Unity uploads the pixels to the graphics card here; the stand-in has none.
        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[_width * _height * 4];
            for (int row = 0; row < _height; row++)
            {
                int src = (_height - 1 - row) * _width;   // PNG rows run top-down
                int dst = row * _width * 4;
                for (int x = 0; x < _width; x++)
                {
                    Color c = _pixels[src + x];
                    data[dst++] = ToByte(c.r);
                    data[dst++] = ToByte(c.g);
                    data[dst++] = ToByte(c.b);
                    data[dst++] = ToByte(c.a);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        // Read by Resources.Load: a PNG file, named after the file; null when it can't be read.
        internal static Texture2D LoadFromFile(string fullPath)
        {
            try
            {
                if (!File.Exists(fullPath))
                    return null;
                ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(fullPath), StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                Texture2D tex = new Texture2D(image.Width, image.Height, TextureFormat.ARGB32, false);
                byte[] data = image.Data;
                for (int row = 0; row < image.Height; row++)
                {
                    int src = row * image.Width * 4;
                    int dst = (image.Height - 1 - row) * image.Width;   // file rows run top-down
                    for (int x = 0; x < image.Width; x++)
                    {
                        tex._pixels[dst + x] = new Color(data[src] / 255f, data[src + 1] / 255f, data[src + 2] / 255f, data[src + 3] / 255f);
                        src += 4;
                    }
                }
                tex.name = Path.GetFileNameWithoutExtension(fullPath);
                return tex;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static byte ToByte(float v)
        {
            if (v <= 0f) return 0;
            if (v >= 1f) return 255;
            return (byte)Math.Round(v * 255f);
        }
    }

    public enum TextureFormat
    {
        ARGB32 = 5,
    }
}
