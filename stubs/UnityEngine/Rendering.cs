// Stand-ins for Unity's textures, sprites, materials and renderers. Nothing is drawn on screen, but
// textures hold real pixels (bottom row first, as in Unity): a RenderTexture is a pixel buffer,
// Graphics.Blit resamples, LoadImage and EncodeToPNG go through StbImageSharp and StbImageWriteSharp.
using System;
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal Color[] _pixels = new Color[0];
        internal int _width;
        internal int _height;

        public int width { get { return _width; } }

        public int height { get { return _height; } }

        internal void Resize(int w, int h)
        {
            _width = w;
            _height = h;
            _pixels = new Color[w * h];
        }

        internal Color Sample(float u, float v)
        {
            float x = Mathf.Clamp01(u) * (_width - 1), y = Mathf.Clamp01(v) * (_height - 1);
            int x0 = (int)x, y0 = (int)y, x1 = Math.Min(x0 + 1, _width - 1), y1 = Math.Min(y0 + 1, _height - 1);
            Color bottom = Color.Lerp(_pixels[y0 * _width + x0], _pixels[y0 * _width + x1], x - x0);
            Color top = Color.Lerp(_pixels[y1 * _width + x0], _pixels[y1 * _width + x1], x - x0);
            return Color.Lerp(bottom, top, y - y0);
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Color[] GetPixels()
        {
            return (Color[])_pixels.Clone();
        }

        public void SetPixels(Color[] colors)
        {
            Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length));
        }

        /// <summary>Copies the source rectangle of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture active = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < active._width && sy < active._height && dx < _width && dy < _height)
                    {
                        _pixels[dy * _width + dx] = active._pixels[sy * active._width + sx];
                    }
                }
            }
        }

        /// <summary>
        /// Empty, because the texture has only the one pixel array that Sample, ReadPixels and
        /// EncodeToPNG read directly; Unity's Apply uploads pending pixel changes to the GPU copy.
        /// </summary>
        public void Apply() { }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.Resize(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                    tex._pixels[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f,
                        image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            }
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var data = new byte[tex._width * tex._height * 4];
            for (int y = 0; y < tex._height; y++)
            {
                for (int x = 0; x < tex._width; x++)
                {
                    Color c = tex._pixels[(tex._height - 1 - y) * tex._width + x];
                    int i = (y * tex._width + x) * 4;
                    data[i] = ToByte(c.r);
                    data[i + 1] = ToByte(c.g);
                    data[i + 2] = ToByte(c.b);
                    data[i + 3] = ToByte(c.a);
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, tex._width, tex._height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        static byte ToByte(float f)
        {
            return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
        }
    }

    public enum RenderTextureFormat
    {
        Default = 7
    }

    public enum RenderTextureReadWrite
    {
        Linear = 1
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            Resize(width, height);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            // Depth, format and read-write mode are dropped, as every texture here stores plain
            // Color values; Unity uses them to choose the buffer's format and colour conversion.
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>Hands a temporary back; each GetTemporary makes a new one, so nothing is kept for reuse.</summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Resamples the source into the destination, bilinearly.</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Unlike Unity's Blit, dest does not become RenderTexture.active, and corner pixels
            // map onto source corners: a 4-wide dest samples u at 0, 1/3, 2/3 and 1, not at pixel
            // centres.
            for (int y = 0; y < dest._height; y++)
            {
                for (int x = 0; x < dest._width; x++)
                {
                    float u = dest._width > 1 ? (float)x / (dest._width - 1) : 0f;
                    float v = dest._height > 1 ? (float)y / (dest._height - 1) : 0f;
                    dest._pixels[y * dest._width + x] = source.Sample(u, v);
                }
            }
        }
    }

    public enum SpriteMeshType
    {
        FullRect,
        Tight
    }

    public class Sprite : Object
    {
        Texture2D _texture;

        Sprite() { }

        public Texture2D texture { get { return _texture; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f,
            uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            return new Sprite { _texture = texture, name = texture.name };
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name)
        {
            Shader shader;
            // A name that is not known still gives a new shader, kept per name, where Unity's
            // Shader.Find returns null for a shader it cannot find.
            if (!Shaders.TryGetValue(name, out shader)) Shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }

        public Texture mainTexture { get; set; }

        public void SetFloat(string name, float value)
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }
}
