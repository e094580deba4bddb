// Stand-in for the engine's RenderTexture, RenderTextureDescriptor and RenderTextureFormat (UnityEngine): a render target with real pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RFloat = 14,
        R8 = 16,
    }

    public struct RenderTextureDescriptor
    {
        public int width;
        public int height;
        public RenderTextureFormat colorFormat;
        public int depthBufferBits;
        public int msaaSamples;

        public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
        {
            this.width = width;
            this.height = height;
            this.colorFormat = colorFormat;
            this.depthBufferBits = depthBufferBits;
            msaaSamples = 1;
        }
    }

    public class RenderTexture : Texture
    {
        private static RenderTexture activeTexture;
        private static readonly List<RenderTexture> freeTemporaries = new List<RenderTexture>();

        private int w, h, depthBits, aa = 1;
        private RenderTextureFormat fmt;
        private PixelBuffer buf;

        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            w = width;
            h = height;
            depthBits = depth;
            fmt = Resolve(format);
        }

        public RenderTexture(RenderTextureDescriptor desc)
            : this(desc.width, desc.height, desc.depthBufferBits, desc.colorFormat)
        {
            aa = Math.Max(1, desc.msaaSamples);
        }

        private static RenderTextureFormat Resolve(RenderTextureFormat f) =>
            f == RenderTextureFormat.Default ? RenderTextureFormat.ARGB32
            : f == RenderTextureFormat.DefaultHDR ? RenderTextureFormat.ARGBHalf : f;

        public override int width { get => w; set { w = value; buf = null; } }
        public override int height { get => h; set { h = value; buf = null; } }

        public RenderTextureDescriptor descriptor
        {
            get => new RenderTextureDescriptor(w, h, fmt, depthBits) { msaaSamples = aa };
            set
            {
                w = value.width;
                h = value.height;
                fmt = Resolve(value.colorFormat);
                depthBits = value.depthBufferBits;
                aa = Math.Max(1, value.msaaSamples);
                buf = null;
            }
        }

        // The pixels, made (cleared) on first use after creation or Release, as the engine does.
        internal override PixelBuffer Pixels
        {
            get
            {
                if (buf == null || buf.Width != w || buf.Height != h)
                    buf = new PixelBuffer(w, h, default);
                return buf;
            }
        }

        /// <summary>
        /// Always returns true here; Unity's Create returns false when the texture could not be
        /// created.
        /// </summary>
        public bool Create()
        {
            _ = Pixels;
            return true;
        }

        public void Release() => buf = null;

        internal override void OnStandInDestroyed() => Release();

        public static RenderTexture active
        {
            get => activeTexture;
            set
            {
                activeTexture = value;
                if (value != null) value.Create();
            }
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0,
            RenderTextureFormat format = RenderTextureFormat.Default)
            => GetTemporary(new RenderTextureDescriptor(width, height, format, depthBuffer));

        // A plain pool: a released temporary of the same description is handed out again, contents kept.
        public static RenderTexture GetTemporary(RenderTextureDescriptor desc)
        {
            RenderTextureFormat format = Resolve(desc.colorFormat);
            int samples = Math.Max(1, desc.msaaSamples);
            // Nothing leaves this pool except by reuse, whereas Unity destroys temporaries left
            // unused for a few frames.
            for (int i = 0; i < freeTemporaries.Count; i++)
            {
                RenderTexture rt = freeTemporaries[i];
                if (rt == null)
                {
                    freeTemporaries.RemoveAt(i--);
                    continue;
                }
                if (rt.w == desc.width && rt.h == desc.height && rt.fmt == format
                    && rt.depthBits == desc.depthBufferBits && rt.aa == samples)
                {
                    freeTemporaries.RemoveAt(i);
                    return rt;
                }
            }
            return new RenderTexture(desc) { name = "TempBuffer " + desc.width + "x" + desc.height };
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null || freeTemporaries.Exists(t => ReferenceEquals(t, temp))) return;
            freeTemporaries.Add(temp);
        }
    }
}
