// Stand-in for UnityEngine's textures, sprites, PNG conversion and Gizmos (engine not present): pixels are
// kept in memory (row 0 at the bottom), PNG goes through StbImageSharp/StbImageWriteSharp; nothing is drawn.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Pixels sit in one Color array at y*w+x, bottom row first, while PNG bytes run top row first,
    /// so Flip maps byte pixel k to (h-1-k/w)*w+k%w: with w=3 and h=2, k=0 reads index 3. Channels
    /// become bytes by rounding v*255 and clamping to 0..255.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        protected int w, h;
        public int width => w;
        public int height => h;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    /// <summary>A readable texture of w*h colours.</summary>
    public class Texture2D : Texture
    {
        private Color[] _pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            name = "";
            Reinitialize(width, height);
        }

        public bool Reinitialize(int width, int height) { w = width; h = height; _pixels = new Color[w * h]; return true; }

        /// <summary>
        /// Out-of-range coordinates are always clamped to the edge here, while Unity's GetPixel
        /// clamps or repeats them by wrapMode.
        /// </summary>
        int Index(int x, int y) => Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1);

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = color;
        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, colors.Length);
        }

        /// <summary>
        /// Does nothing, as the pixel array is already what gets read; Unity uploads to the GPU
        /// and, with makeNoLongerReadable, stops later pixel reads, which never happens here.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Reads from the active target, where nothing is drawn: the block becomes clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (var y = 0; y < (int)source.height; y++)
                for (var x = 0; x < (int)source.width; x++)
                    if (destX + x >= 0 && destX + x < w && destY + y >= 0 && destY + y < h)
                        _pixels[(destY + y) * w + destX + x] = new Color(0f, 0f, 0f, 0f);
        }

        int Flip(int k) => (h - 1 - k / w) * w + k % w;

        internal byte[] ToRgbaTopDown()
        {
            var b = new byte[w * h * 4];
            for (var k = 0; k < w * h; k++)
            {
                var c = _pixels[Flip(k)];
                b[4 * k] = B(c.r); b[4 * k + 1] = B(c.g); b[4 * k + 2] = B(c.b); b[4 * k + 3] = B(c.a);
            }
            return b;
        }

        internal void FromRgbaTopDown(byte[] b, int width, int height)
        {
            Reinitialize(width, height);
            for (var k = 0; k < w * h; k++) _pixels[Flip(k)] = new Color(b[4 * k] / 255f, b[4 * k + 1] / 255f, b[4 * k + 2] / 255f, b[4 * k + 3] / 255f);
        }

        static byte B(float v) => (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
    }

    /// <summary>PNG encoding and decoding of Texture2D.</summary>
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            using (var s = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(tex.ToRgbaTopDown(), tex.width, tex.height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s);
                return s.ToArray();
            }
        }

        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            try
            {
                var img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                tex.FromRgbaTopDown(img.Data, img.Width, img.Height);
                return true;
            }
            catch (Exception) { return false; }
        }
    }

    /// <summary>A render target; nothing is drawn into it.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active;
        public int depth;
        public RenderTextureFormat format;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width; h = height; this.depth = depth; this.format = format; name = "";
        }

        public void Release() { }
    }

    /// <summary>A texture rectangle with a pivot (in pixels) and pixels per unit.</summary>
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = texture ? texture.name : "",
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
        }

        Vector2 Min => -pivot / pixelsPerUnit;
        Vector2 Max => (rect.size - pivot) / pixelsPerUnit;

        public Bounds bounds => new Bounds((Min + Max) * 0.5f, Max - Min);

        /// <summary>
        /// Always the four rect corners, while Unity's Sprite.Create makes a tight mesh by default,
        /// whose vertices can follow the opaque outline.
        /// </summary>
        public Vector2[] vertices { get { return new[] { Min, new Vector2(Max.x, Min.y), Max, new Vector2(Min.x, Max.y) }; } }
        public ushort[] triangles { get { return new ushort[] { 0, 3, 2, 2, 1, 0 }; } }

        public Vector2[] uv
        {
            get
            {
                float tw = texture ? texture.width : 1f, th = texture ? texture.height : 1f;
                float x0 = rect.xMin / tw, y0 = rect.yMin / th, x1 = rect.xMax / tw, y1 = rect.yMax / th;
                return new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
            }
        }
    }

    /// <summary>Editor gizmos: the colour is kept; draws do nothing.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>Registers PNG loaders of Sprite and Texture2D with Resources (at assembly load; repeat calls are harmless).</summary>
    public static class RenderingResources
    {
        private static bool _done;

        [System.Runtime.CompilerServices.ModuleInitializer]
        public static void Register()
        {
            if (_done) return;
            _done = true;
            Resources.RegisterLoader(typeof(Texture2D), ".png", LoadTexture);
            Resources.RegisterLoader(typeof(Sprite), ".png", path =>
            {
                var t = LoadTexture(path);
                return t == null ? null : Sprite.Create(t, new Rect(0f, 0f, t.width, t.height), new Vector2(0.5f, 0.5f));
            });
        }

        static Texture2D LoadTexture(string path)
        {
            var t = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
            return t.LoadImage(File.ReadAllBytes(path)) ? t : null;
        }
    }
}
