// Stand-in for the engine's Texture2D and TextureFormat (UnityEngine): a CPU texture with real pixels, rows bottom-up.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        BGRA32 = 14,
        R8 = 63,
    }

    public sealed class Texture2D : Texture
    {
        private TextureFormat fmt;
        private PixelBuffer buf;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false) { }

        /// <summary>
        /// mipChain and linear are ignored: one level is kept and no colour-space handling is done,
        /// unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            Init(width, height, textureFormat);
        }

        private void Init(int w, int h, TextureFormat f)
        {
            if (w <= 0 || h <= 0) throw new ArgumentException($"Texture2D size must be positive, got {w}x{h}.");
            fmt = f;
            buf = new PixelBuffer(w, h, Normalize(default));
        }

        public override int width => buf.Width;
        public override int height => buf.Height;
        internal override PixelBuffer Pixels => buf;

        // What the format keeps of a colour (a format without alpha reads back opaque).
        private Color32 Normalize(Color32 c)
        {
            switch (fmt)
            {
                case TextureFormat.RGB24: c.a = 255; break;
                case TextureFormat.R8: c.g = 0; c.b = 0; c.a = 255; break;
                case TextureFormat.Alpha8: c.r = 0; c.g = 0; c.b = 0; break;
            }
            return c;
        }

        private bool KeepsAll => fmt == TextureFormat.RGBA32 || fmt == TextureFormat.ARGB32 || fmt == TextureFormat.BGRA32;

        // Out-of-range coordinates follow the wrap mode, as GetPixel does.
        private int Wrap(int v, int size)
        {
            if (v >= 0 && v < size) return v;
            switch (wrapMode)
            {
                case TextureWrapMode.Repeat:
                    v %= size;
                    return v < 0 ? v + size : v;
                case TextureWrapMode.Mirror:
                {
                    int period = 2 * size;
                    v %= period;
                    if (v < 0) v += period;
                    return v < size ? v : period - 1 - v;
                }
                default:
                    return Math.Clamp(v, 0, size - 1);
            }
        }

        public Color GetPixel(int x, int y) => PixelConvert.ToColor(buf.Get(Wrap(x, width), Wrap(y, height)));

        public Color32[] GetPixels32() => (Color32[])buf.Data.Clone();

        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, width, height, colors);

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            CheckArray(colors?.Length ?? -1, blockWidth * blockHeight);
            var d = buf.Data;
            for (int j = 0; j < blockHeight; j++)
            {
                int dst = (y + j) * width + x, src = j * blockWidth;
                if (KeepsAll)
                    Array.Copy(colors, src, d, dst, blockWidth);
                else
                    for (int i = 0; i < blockWidth; i++) d[dst + i] = Normalize(colors[src + i]);
            }
        }

        // Copies the source rect of RenderTexture.active (the screen when none), bottom-left origin, to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture active = RenderTexture.active;
            PixelBuffer src = active != null ? active.Pixels : Screen.Buffer;
            int sx = (int)source.x, sy = (int)source.y;
            int w = (int)source.width, h = (int)source.height;
            if (sx < 0 || sy < 0 || sx + w > src.Width || sy + h > src.Height)
                Debug.LogError("Trying to read pixels out of bounds");
            buf.CopyFrom(src, sx, sy, w, h, destX, destY);
            if (KeepsAll) return;
            if (buf.IsPendingFill)
                buf.Fill(Normalize(buf.PendingColor));
            else
            {
                var d = buf.Data;
                for (int i = 0; i < d.Length; i++) d[i] = Normalize(d[i]);
            }
        }

        // Nothing to upload: the pixels are already where readers look.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>
        /// hasMipMap is ignored and true is always returned, unlike Unity, which returns false on
        /// failure; a non-positive size still throws from Init.
        /// </summary>
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            Init(width, height, format);
            return true;
        }

        // The pixels in this texture's format, rows bottom-up as stored.
        public byte[] GetRawTextureData()
        {
            // Only one level is written, as no mip chain is kept; Unity's raw data for a texture
            // with mipmaps holds every level.
            var d = buf.Data;
            int bpp = BytesPerPixel(fmt);
            var bytes = new byte[d.Length * bpp];
            for (int i = 0, o = 0; i < d.Length; i++, o += bpp)
            {
                Color32 c = d[i];
                switch (fmt)
                {
                    case TextureFormat.RGB24: bytes[o] = c.r; bytes[o + 1] = c.g; bytes[o + 2] = c.b; break;
                    case TextureFormat.RGBA32: bytes[o] = c.r; bytes[o + 1] = c.g; bytes[o + 2] = c.b; bytes[o + 3] = c.a; break;
                    case TextureFormat.ARGB32: bytes[o] = c.a; bytes[o + 1] = c.r; bytes[o + 2] = c.g; bytes[o + 3] = c.b; break;
                    case TextureFormat.BGRA32: bytes[o] = c.b; bytes[o + 1] = c.g; bytes[o + 2] = c.r; bytes[o + 3] = c.a; break;
                    case TextureFormat.R8: bytes[o] = c.r; break;
                    case TextureFormat.Alpha8: bytes[o] = c.a; break;
                }
            }
            return bytes;
        }

        private static int BytesPerPixel(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.RGB24: return 3;
                case TextureFormat.R8:
                case TextureFormat.Alpha8: return 1;
                default: return 4;
            }
        }

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
                throw new ArgumentException($"Block {x},{y} {w}x{h} is outside the {width}x{height} texture.");
        }

        private static void CheckArray(int length, int needed)
        {
            if (length < needed)
                throw new ArgumentException($"Array size must be at least {needed}.");
        }
    }
}
