// A plain stand-in for the Unity engine's textures and screen. There is no renderer: the screen is a frame of
// pixels that the host puts up, bottom row first as Unity orders pixels. BigGustave writes the PNG.
using BigGustave;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width;
        public static int height;
        public static Color[] pixels;
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat
    {
        RGB24
    }

    public class WaitForEndOfFrame
    {
    }

    public class Texture2D : Object
    {
        int width;
        int height;
        Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        // Copies the source rectangle of the screen into the texture, its lower left corner at (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int) source.height; y++)
            {
                for (int x = 0; x < (int) source.width; x++)
                {
                    pixels[(destY + y) * width + destX + x] = Screen.pixels[((int) source.y + y) * Screen.width + (int) source.x + x];
                }
            }
        }

        // There is no graphics card to upload to.
        public void Apply()
        {
        }

        public Color[] GetPixels()
        {
            return (Color[]) pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            colors.CopyTo(pixels, 0);
        }

        // A PNG lists its top row first. The opaque alpha channel keeps BigGustave from writing a palette, which
        // it gets wrong for pictures of few colours.
        public byte[] EncodeToPNG()
        {
            PngBuilder builder = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color color = pixels[y * width + x];
                    builder.SetPixel(ToByte(color.r), ToByte(color.g), ToByte(color.b), x, height - 1 - y);
                }
            }
            return builder.Save();
        }

        static byte ToByte(float channel)
        {
            return (byte) System.Math.Round(System.Math.Clamp(channel, 0, 1) * 255);
        }
    }
}
