// Stand-in for UnityEngine.Texture2D: keeps its pixels as Color32[], rows from the bottom up as in
// Unity. PNG/JPG decoding and encoding go through StbImageSharp and StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Holds the pixels in memory with no GPU copy; LoadImage and TopDownBytes flip rows between
    /// this bottom-up order and the top-down order of the image data that the decoder returns and
    /// the encoders take.
    /// </summary>
    public class Texture2D : Texture
    {
        private static Texture2D white;

        private Color32[] pixels;

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            // The format and mipChain arguments are ignored here: no mip levels are made, unlike
            // Unity when mipChain is true.
            this.width = width;
            this.height = height;
            this.pixels = new Color32[width * height];
        }

        /// <summary>A 4x4 white texture, as Unity's.</summary>
        public static Texture2D whiteTexture
        {
            get
            {
                if (white == null)
                {
                    white = new Texture2D(4, 4);
                    white.name = "UnityWhite";
                    Array.Fill(white.pixels, new Color32(255, 255, 255, 255));
                }
                return white;
            }
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < this.width && y < this.height)
            {
                this.pixels[y * this.width + x] = color;
            }
        }

        /// <summary>Coordinates outside the texture are clamped or repeated by the wrap mode.</summary>
        public Color GetPixel(int x, int y)
        {
            if (this.width == 0 || this.height == 0)
            {
                return new Color(0, 0, 0, 0);
            }
            if (this.wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, this.width - 1);
                y = Math.Clamp(y, 0, this.height - 1);
            }
            else
            {
                x = ((x % this.width) + this.width) % this.width;
                y = ((y % this.height) + this.height) % this.height;
            }
            return this.pixels[y * this.width + x];
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, this.pixels, Math.Min(colors.Length, this.pixels.Length));
        }

        /// <summary>Uploads to the GPU in Unity; the pixels here are already current.</summary>
        public void Apply()
        {
        }

        /// <summary>
        /// Copies the rectangle of the active render target to (destX, destY). Nothing renders into
        /// the target, so the copied pixels are blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = Math.Max(destY, 0); y < Math.Min(destY + h, this.height); y++)
            {
                for (int x = Math.Max(destX, 0); x < Math.Min(destX + w, this.width); x++)
                {
                    this.pixels[y * this.width + x] = new Color32(0, 0, 0, 0);
                }
            }
        }

        /// <summary>Replaces size and pixels with the decoded PNG or JPG; false if it does not decode.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            // markNonReadable is ignored in this stub; in Unity, true drops the CPU copy of the
            // pixels, so they can no longer be read.
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            this.width = image.Width;
            this.height = image.Height;
            this.pixels = new Color32[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                int src = (image.Height - 1 - y) * image.Width * 4;
                for (int x = 0; x < image.Width; x++, src += 4)
                {
                    this.pixels[y * image.Width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(this.TopDownBytes(), this.width, this.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // 75 is Unity's default quality.
                new ImageWriter().WriteJpg(this.TopDownBytes(), this.width, this.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
                return stream.ToArray();
            }
        }

        private byte[] TopDownBytes()
        {
            byte[] data = new byte[this.width * this.height * 4];
            int dst = 0;
            for (int y = this.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < this.width; x++)
                {
                    Color32 c = this.pixels[y * this.width + x];
                    data[dst++] = c.r;
                    data[dst++] = c.g;
                    data[dst++] = c.b;
                    data[dst++] = c.a;
                }
            }
            return data;
        }
    }
}
