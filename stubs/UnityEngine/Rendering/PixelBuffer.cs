// Stand-in plumbing (no engine counterpart): the pixel store behind Texture2D, RenderTexture and the screen.
using System;

namespace UnityEngine
{
    // Rows bottom-up (index = y * Width + x). A fill is kept pending until a pixel is read or written, so
    // clearing a large target every frame costs nothing until someone looks at it.
    internal sealed class PixelBuffer
    {
        public readonly int Width, Height;
        private Color32[] data;
        private bool pending = true;
        private Color32 fill;

        public PixelBuffer(int width, int height, Color32 initial)
        {
            Width = Math.Max(0, width);
            Height = Math.Max(0, height);
            fill = initial;
        }

        public bool IsPendingFill => pending;
        public Color32 PendingColor => fill;

        public Color32[] Data
        {
            get
            {
                if (data == null)
                {
                    data = new Color32[Width * Height];
                    if (pending && !PixelConvert.IsZero(fill)) Array.Fill(data, fill);
                    pending = false;
                }
                else if (pending)
                {
                    Array.Fill(data, fill);
                    pending = false;
                }
                return data;
            }
        }

        public Color32 Get(int x, int y) => pending ? fill : data[y * Width + x];

        public void Fill(Color32 c)
        {
            pending = true;
            fill = c;
        }

        public void FillRect(Color32 c, int x, int y, int w, int h)
        {
            if (!Clip(ref x, ref y, ref w, ref h, Width, Height)) return;
            if (x == 0 && y == 0 && w == Width && h == Height)
            {
                Fill(c);
                return;
            }
            var d = Data;
            for (int row = y; row < y + h; row++)
                Array.Fill(d, c, row * Width + x, w);
        }

        // Copies a w x h block from src (at sx, sy) to this buffer (at dx, dy), clipped to both.
        public void CopyFrom(PixelBuffer src, int sx, int sy, int w, int h, int dx, int dy)
        {
            if (sx < 0) { w += sx; dx -= sx; sx = 0; }
            if (sy < 0) { h += sy; dy -= sy; sy = 0; }
            if (dx < 0) { w += dx; sx -= dx; dx = 0; }
            if (dy < 0) { h += dy; sy -= dy; dy = 0; }
            w = Math.Min(w, Math.Min(src.Width - sx, Width - dx));
            h = Math.Min(h, Math.Min(src.Height - sy, Height - dy));
            if (w <= 0 || h <= 0) return;
            if (src.pending)
            {
                FillRect(src.fill, dx, dy, w, h);
                return;
            }
            var s = src.data;
            var d = Data;
            for (int row = 0; row < h; row++)
                Array.Copy(s, (sy + row) * src.Width + sx, d, (dy + row) * Width + dx, w);
        }

        // The whole of src onto the whole of this buffer, nearest-neighbour when the sizes differ.
        public void BlitFrom(PixelBuffer src)
        {
            if (src == this) return;
            if (src.pending)
            {
                Fill(src.fill);
                return;
            }
            if (src.Width == Width && src.Height == Height)
            {
                Array.Copy(src.data, Data, data.Length);
                return;
            }
            if (src.Width == 0 || src.Height == 0) return;
            var d = Data;
            for (int y = 0; y < Height; y++)
            {
                int syRow = (int)((long)y * src.Height / Height) * src.Width;
                for (int x = 0; x < Width; x++)
                    d[y * Width + x] = src.data[syRow + (int)((long)x * src.Width / Width)];
            }
        }

        private static bool Clip(ref int x, ref int y, ref int w, ref int h, int width, int height)
        {
            if (x < 0) { w += x; x = 0; }
            if (y < 0) { h += y; y = 0; }
            w = Math.Min(w, width - x);
            h = Math.Min(h, height - y);
            return w > 0 && h > 0;
        }
    }

    internal static class PixelConvert
    {
        public static Color ToColor(Color32 c) => c;

        public static bool IsZero(Color32 c) => c.r == 0 && c.g == 0 && c.b == 0 && c.a == 0;
    }
}
