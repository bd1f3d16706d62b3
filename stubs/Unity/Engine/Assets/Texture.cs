// Stand-in for Unity's textures (Texture, Texture2D, RenderTexture, Sprite, ImageConversion): real pixels kept in memory, bottom row first as in Unity;
// image files are decoded with StbImageSharp and encoded with StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Keeps every texture as an 8-bit RGBA array with row 0 at the bottom, whatever its declared
    /// format. The format only decides which channels Store keeps and how raw data is packed. Image
    /// files are decoded with StbImageSharp, flipped so the bottom row comes first, and flipped
    /// back before StbImageWriteSharp encodes them. Unlike Unity, no pixels reach a GPU: Apply only
    /// bumps updateCount, and RenderTextures get pixels only from blits. Each texture stores a
    /// single level even when mipmapCount reports more, so every mipLevel or miplevel argument to
    /// the pixel methods is ignored.
    /// </summary>
    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
        RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21, RGB9e5Float = 22, BC4 = 26, BC5 = 27, BC6H = 24, BC7 = 25,
        DXT1Crunched = 28, DXT5Crunched = 29, ETC_RGB4 = 34, EAC_R = 41, ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_4x4 = 48, ASTC_6x6 = 50, ASTC_8x8 = 51,
        RG16 = 62, R8 = 63, ETC_RGB4Crunched = 64, ETC2_RGBA8Crunched = 65
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    /// <summary>Base of all textures: a size and, for the kinds that have them, RGBA8 pixels (row 0 is the bottom row).</summary>
    public class Texture : Object
    {
        internal int w, h;
        internal byte[] rgba;
        internal Func<Texture, bool> pendingLoad;   // fills the pixels from the asset file on first use

        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }
        public TextureWrapMode wrapModeW { get; set; }
        public TextureWrapMode wrapMode { get => wrapModeU; set { wrapModeU = wrapModeV = wrapModeW = value; } }
        public float mipMapBias { get; set; }
        public virtual bool isReadable => true;
        public Vector2 texelSize => new Vector2(1f / Math.Max(1, width), 1f / Math.Max(1, height));
        public virtual int mipmapCount => 1;
        public uint updateCount { get; internal set; }
        public void IncrementUpdateCount() => updateCount++;

        internal void Ensure()
        {
            var load = pendingLoad;
            if (load == null) return;
            pendingLoad = null;
            load(this);
        }
        internal byte[] Pixels() { Ensure(); if (rgba == null || rgba.Length != w * h * 4) rgba = new byte[Math.Max(0, w * h * 4)]; return rgba; }

        internal static int Wrap(int i, int n, TextureWrapMode mode)
        {
            if (n <= 0) return 0;
            switch (mode)
            {
                case TextureWrapMode.Repeat: return ((i % n) + n) % n;
                case TextureWrapMode.Mirror: { int p = ((i % (2 * n)) + 2 * n) % (2 * n); return p < n ? p : 2 * n - 1 - p; }
                case TextureWrapMode.MirrorOnce: { int a = i < 0 ? -i - 1 : i; return Math.Min(a, n - 1); }
                default: return Math.Max(0, Math.Min(i, n - 1));
            }
        }

        /// <summary>Bilinear sample at normalized coordinates, as a texture is read when it is drawn or blitted.</summary>
        internal Color Sample(float u, float v)
        {
            var px = Pixels();
            if (w == 0 || h == 0) return new Color(0, 0, 0, 0);
            float x = u * w - 0.5f, y = v * h - 0.5f;
            int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
            float fx = x - x0, fy = y - y0;
            Color P(int xi, int yi)
            {
                int i = (Wrap(yi, h, wrapModeV) * w + Wrap(xi, w, wrapModeU)) * 4;
                return new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, px[i + 3] / 255f);
            }
            if (filterMode == FilterMode.Point) return P((int)Math.Floor(u * w), (int)Math.Floor(v * h));
            return Color.Lerp(Color.Lerp(P(x0, y0), P(x0 + 1, y0), fx), Color.Lerp(P(x0, y0 + 1), P(x0 + 1, y0 + 1), fx), fy);
        }

        /// <summary>Fills this texture's pixels from another's, scaled to this size (what Graphics.Blit does).</summary>
        internal void BlitFrom(Texture source)
        {
            var dst = Pixels();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = source == null ? new Color(0, 0, 0, 0) : source.Sample((x + 0.5f) / w, (y + 0.5f) / h);
                    int i = (y * w + x) * 4;
                    dst[i] = ToByte(c.r); dst[i + 1] = ToByte(c.g); dst[i + 2] = ToByte(c.b); dst[i + 3] = ToByte(c.a);
                }
            updateCount++;
        }
        internal static byte ToByte(float f) => (byte)Math.Round(Math.Max(0f, Math.Min(1f, f)) * 255f);
    }

    public sealed class Texture2D : Texture
    {
        TextureFormat format_ = TextureFormat.RGBA32;
        bool mipChain_ = true;
        internal bool readable = true;
        internal string importPath;   // set when loaded from an asset file

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions must be at least 0");
            w = width; h = height; format_ = textureFormat; mipChain_ = mipChain;
            rgba = new byte[w * h * 4];
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, int mipCount, bool linear) : this(width, height, textureFormat, mipCount != 1, linear) { }

        public TextureFormat format => format_;
        public override bool isReadable => readable;
        public override int mipmapCount { get { if (!mipChain_) return 1; int n = 1, s = Math.Max(width, height); while (s > 1) { s >>= 1; n++; } return n; } }
        internal bool mipChain { get => mipChain_; set => mipChain_ = value; }
        internal void SetFormat(TextureFormat f) => format_ = f;

        /// <summary>Takes decoded file pixels (top row first), scaled to the given size as the importer does.</summary>
        internal void FillFromImage(ImageResult img, int tw, int th)
        {
            var src = new Texture2D(0, 0) { hideFlags = HideFlags.HideAndDontSave };
            src.SetDecoded(img);
            w = tw; h = th;
            if (tw == src.w && th == src.h) rgba = src.rgba;
            else { rgba = new byte[tw * th * 4]; src.wrapMode = TextureWrapMode.Clamp; BlitFrom(src); }
            DestroyImmediate(src);
            if (!HasAlpha(format_)) for (int i = 3; i < rgba.Length; i += 4) rgba[i] = 255;
        }

        static Texture2D white, black, gray, red, normal;
        static Texture2D Solid(ref Texture2D cache, Color c)
        {
            if (cache) return cache;
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false) { hideFlags = HideFlags.HideAndDontSave };
            var px = new Color[16]; for (int i = 0; i < 16; i++) px[i] = c;
            t.SetPixels(px); t.Apply();
            return cache = t;
        }
        public static Texture2D whiteTexture => Solid(ref white, Color.white);
        public static Texture2D blackTexture => Solid(ref black, new Color(0, 0, 0, 1));
        public static Texture2D grayTexture => Solid(ref gray, new Color(0.5f, 0.5f, 0.5f, 1));
        public static Texture2D redTexture => Solid(ref red, new Color(1, 0, 0, 1));
        public static Texture2D normalTexture => Solid(ref normal, new Color(0.5f, 0.5f, 1, 1));

        static bool HasAlpha(TextureFormat f) => !(f == TextureFormat.RGB24 || f == TextureFormat.RGB565 || f == TextureFormat.R8 || f == TextureFormat.R16 || f == TextureFormat.RG16
            || f == TextureFormat.RHalf || f == TextureFormat.RFloat || f == TextureFormat.RGHalf || f == TextureFormat.RGFloat || f == TextureFormat.DXT1 || f == TextureFormat.ETC_RGB4 || f == TextureFormat.ETC2_RGB || f == TextureFormat.BC4 || f == TextureFormat.BC5 || f == TextureFormat.BC6H);

        void Store(int i, Color c)
        {
            var px = rgba;
            if (format_ == TextureFormat.Alpha8) { px[i] = px[i + 1] = px[i + 2] = 255; px[i + 3] = ToByte(c.a); return; }
            px[i] = ToByte(c.r); px[i + 1] = ToByte(c.g); px[i + 2] = ToByte(c.b);
            px[i + 3] = HasAlpha(format_) ? ToByte(c.a) : (byte)255;
        }
        void Store32(int i, Color32 c) => Store(i, c);
        Color Load(int i) { var px = rgba; return new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, px[i + 3] / 255f); }

        /// <summary>
        /// Unity throws when the pixels of a non-readable texture are read. This stub never checks
        /// isReadable, so reads still succeed after Apply with makeNoLongerReadable or after
        /// LoadImage with markNonReadable.
        /// </summary>
        public Color GetPixel(int x, int y) { Pixels(); if (w == 0 || h == 0) return new Color(0, 0, 0, 0); return Load((Wrap(y, h, wrapModeV) * w + Wrap(x, w, wrapModeU)) * 4); }
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);
        public Color GetPixelBilinear(float u, float v) { var f = filterMode; filterMode = FilterMode.Bilinear; var c = Sample(u, v); filterMode = f; return c; }
        public void SetPixel(int x, int y, Color color) { Pixels(); if (x < 0 || y < 0 || x >= w || y >= h) return; Store((y * w + x) * 4, color); }
        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

        public Color[] GetPixels() => GetPixels(0);
        public Color[] GetPixels(int miplevel) { Pixels(); return GetPixels(0, 0, w, h, miplevel); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight) => GetPixels(x, y, blockWidth, blockHeight, 0);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel)
        {
            Pixels();
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = Load(((y + j) * w + x + i) * 4);
            return result;
        }
        public Color32[] GetPixels32() => GetPixels32(0);
        public Color32[] GetPixels32(int miplevel) => Array.ConvertAll(GetPixels(), c => (Color32)c);

        public void SetPixels(Color[] colors) => SetPixels(colors, 0);
        public void SetPixels(Color[] colors, int miplevel) { Pixels(); SetPixels(0, 0, w, h, colors, miplevel); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors) => SetPixels(x, y, blockWidth, blockHeight, colors, 0);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel)
        {
            Pixels();
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            if (x < 0 || y < 0 || x + blockWidth > w || y + blockHeight > h) throw new ArgumentException("Texture rectangle is out of bounds");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) Store(((y + j) * w + x + i) * 4, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors) => SetPixels32(colors, 0);
        public void SetPixels32(Color32[] colors, int miplevel) { Pixels(); SetPixels32(0, 0, w, h, colors, miplevel); }
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors) => SetPixels32(x, y, blockWidth, blockHeight, colors, 0);
        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            SetPixels(x, y, blockWidth, blockHeight, Array.ConvertAll(colors, c => (Color)c), miplevel);
        }

        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        /// <summary>
        /// Unity uploads the pixels to the GPU, rebuilds mipmaps when updateMipmaps is true, and
        /// frees the CPU copy when makeNoLongerReadable is true. Here updateMipmaps is ignored, and
        /// makeNoLongerReadable only clears the readable flag while the pixels stay in memory.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { Ensure(); updateCount++; if (makeNoLongerReadable) readable = false; }

        public bool Reinitialize(int width, int height) => Reinitialize(width, height, format_, mipChain_);
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Ensure();
            w = width; h = height; format_ = format; mipChain_ = hasMipMap; rgba = new byte[w * h * 4];
            return true;
        }
        public bool Resize(int width, int height) => Reinitialize(width, height);
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) => Reinitialize(width, height, format, hasMipMap);

        /// <summary>Copies a rectangle of the active RenderTexture (nothing is rendered to the screen, so without one the pixels read are blank).</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Pixels();
            var rt = RenderTexture.active;
            byte[] src = rt != null ? rt.Pixels() : null;
            int sw = rt != null ? rt.w : 0, sh = rt != null ? rt.h : 0;
            int sx = (int)source.x, sy = (int)source.y, bw = (int)source.width, bh = (int)source.height;
            for (int j = 0; j < bh; j++)
                for (int i = 0; i < bw; i++)
                {
                    int dx = destX + i, dy = destY + j, px = sx + i, py = sy + j;
                    if (dx < 0 || dy < 0 || dx >= w || dy >= h) continue;
                    int d = (dy * w + dx) * 4;
                    if (src != null && px >= 0 && py >= 0 && px < sw && py < sh)
                    {
                        int s = (py * sw + px) * 4;
                        Store(d, new Color(src[s] / 255f, src[s + 1] / 255f, src[s + 2] / 255f, src[s + 3] / 255f));
                    }
                    else Store(d, new Color(0, 0, 0, 0));
                }
        }

        static int BytesPerPixel(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.Alpha8: case TextureFormat.R8: return 1;
                case TextureFormat.RGB24: return 3;
                case TextureFormat.RGBA32: case TextureFormat.ARGB32: case TextureFormat.BGRA32: return 4;
                default: throw new ArgumentException("Unsupported texture format for raw data: " + f);
            }
        }
        /// <summary>
        /// Unity's raw data also holds every mip level after the first and works for any format,
        /// compressed ones included. Here only the base level is written. Any format other than
        /// Alpha8, R8, RGB24, RGBA32, ARGB32 and BGRA32 throws ArgumentException. For example, a
        /// 4x4 RGB24 texture gives 4*4*3 = 48 bytes.
        /// </summary>
        public byte[] GetRawTextureData()
        {
            var px = Pixels();
            int bpp = BytesPerPixel(format_), n = w * h;
            var data = new byte[n * bpp];
            for (int p = 0; p < n; p++)
            {
                int i = p * 4, o = p * bpp;
                switch (format_)
                {
                    case TextureFormat.Alpha8: data[o] = px[i + 3]; break;
                    case TextureFormat.R8: data[o] = px[i]; break;
                    case TextureFormat.RGB24: data[o] = px[i]; data[o + 1] = px[i + 1]; data[o + 2] = px[i + 2]; break;
                    case TextureFormat.ARGB32: data[o] = px[i + 3]; data[o + 1] = px[i]; data[o + 2] = px[i + 1]; data[o + 3] = px[i + 2]; break;
                    case TextureFormat.BGRA32: data[o] = px[i + 2]; data[o + 1] = px[i + 1]; data[o + 2] = px[i]; data[o + 3] = px[i + 3]; break;
                    default: Buffer.BlockCopy(px, i, data, o, 4); break;
                }
            }
            return data;
        }
        /// <summary>
        /// The size check and the copy cover only the base level, whereas Unity's raw layout for a
        /// texture with a mip chain also includes its mip levels. The same six formats as in
        /// GetRawTextureData are accepted, and any other format throws.
        /// </summary>
        public void LoadRawTextureData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var px = Pixels();
            int bpp = BytesPerPixel(format_), n = w * h;
            if (data.Length < n * bpp) throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int p = 0; p < n; p++)
            {
                int i = p * 4, o = p * bpp;
                switch (format_)
                {
                    case TextureFormat.Alpha8: px[i] = px[i + 1] = px[i + 2] = 255; px[i + 3] = data[o]; break;
                    case TextureFormat.R8: px[i] = data[o]; px[i + 1] = px[i + 2] = 0; px[i + 3] = 255; break;
                    case TextureFormat.RGB24: px[i] = data[o]; px[i + 1] = data[o + 1]; px[i + 2] = data[o + 2]; px[i + 3] = 255; break;
                    case TextureFormat.ARGB32: px[i + 3] = data[o]; px[i] = data[o + 1]; px[i + 1] = data[o + 2]; px[i + 2] = data[o + 3]; break;
                    case TextureFormat.BGRA32: px[i + 2] = data[o]; px[i + 1] = data[o + 1]; px[i] = data[o + 2]; px[i + 3] = data[o + 3]; break;
                    default: Buffer.BlockCopy(data, o, px, i, 4); break;
                }
            }
        }

        // ---- decoding and encoding image files ----
        /// <summary>Decodes PNG/JPG/TGA/BMP/GIF/PSD/HDR bytes into RGBA8, bottom row first; null if they are no image.</summary>
        internal static ImageResult Decode(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            try { return ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return null; }
        }
        internal void SetDecoded(ImageResult img)
        {
            w = img.Width; h = img.Height;
            rgba = new byte[w * h * 4];
            int row = w * 4;
            for (int y = 0; y < h; y++) Buffer.BlockCopy(img.Data, (h - 1 - y) * row, rgba, y * row, row);
            bool alpha = img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha || img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha;
            format_ = alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24;
        }
        internal bool LoadImageBytes(byte[] data, bool markNonReadable)
        {
            var img = Decode(data);
            if (img == null) return false;
            pendingLoad = null;
            SetDecoded(img);
            if (markNonReadable) readable = false;
            updateCount++;
            return true;
        }
        internal byte[] TopDown()
        {
            var px = Pixels();
            var data = new byte[w * h * 4];
            int row = w * 4;
            for (int y = 0; y < h; y++) Buffer.BlockCopy(px, y * row, data, (h - 1 - y) * row, row);
            return data;
        }
        internal byte[] Encode(string kind, int quality)
        {
            Pixels();
            if (w == 0 || h == 0) return new byte[0];
            var data = TopDown();
            var comp = StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            if (kind == "jpg" || !HasAlpha(format_))
            {
                var rgb = new byte[w * h * 3];
                for (int p = 0, n = w * h; p < n; p++) { rgb[p * 3] = data[p * 4]; rgb[p * 3 + 1] = data[p * 4 + 1]; rgb[p * 3 + 2] = data[p * 4 + 2]; }
                data = rgb; comp = StbImageWriteSharp.ColorComponents.RedGreenBlue;
            }
            using var ms = new MemoryStream();
            var writer = new ImageWriter();
            if (kind == "png") writer.WritePng(data, w, h, comp, ms);
            else if (kind == "jpg") writer.WriteJpg(data, w, h, comp, ms, Math.Max(1, Math.Min(100, quality)));
            else writer.WriteTga(data, w, h, comp, ms);
            return ms.ToArray();
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null) throw new NullReferenceException();
            return tex.LoadImageBytes(data, markNonReadable);
        }
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Encode("png", 0);
        public static byte[] EncodeToJPG(this Texture2D tex) => tex.Encode("jpg", 75);
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => tex.Encode("jpg", quality);
        public static byte[] EncodeToTGA(this Texture2D tex) => tex.Encode("tga", 0);
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A render target: a size and pixels that blits fill and ReadPixels reads; nothing renders into it.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        bool created;
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool enableRandomWrite { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { w = width; h = height; this.depth = depth; this.format = format; }
        /// <summary>
        /// readWrite is ignored here. In Unity it chooses between linear and sRGB conversion for
        /// the target.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        public RenderTexture(RenderTexture textureToCopy) : this(textureToCopy.width, textureToCopy.height, textureToCopy.depth, textureToCopy.format) { }

        public override int width { get => w; set { w = value; rgba = null; } }
        public override int height { get => h; set { h = value; rgba = null; } }
        public bool Create() { created = true; Pixels(); return true; }
        public void Release() { created = false; rgba = null; }
        public bool IsCreated() => created;
        public void DiscardContents() { }
        /// <summary>
        /// Unity hands out pooled temporaries and reuses them once they are released. Here each
        /// call builds a new RenderTexture, and ReleaseTemporary destroys it at once after clearing
        /// active, so a released temporary is a destroyed object.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture(width, height, depthBuffer);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new RenderTexture(width, height, depthBuffer, format);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { if (temp) { if (active == temp) active = null; DestroyImmediate(temp); } }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }

    /// <summary>A rectangle of a texture with a pivot and a scale in pixels per unit.</summary>
    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public bool packed => false;
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0.2f);
                var center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
        /// <summary>The pivot is given normalized (0..1 of the rectangle), as in Unity; the sprite keeps it in pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // extrude and meshType are ignored here because no sprite mesh is built, and packed is
            // always false. Unity uses extrude and meshType to shape the sprite's mesh.
            if (texture == null) return null;
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
                throw new ArgumentException("Could not create sprite: the rectangle lies outside the texture.");
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit <= 0 ? 100f : pixelsPerUnit, border = border, name = texture.name };
        }
    }
}
