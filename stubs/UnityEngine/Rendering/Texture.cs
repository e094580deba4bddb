// Stand-in for the engine's Texture base class (UnityEngine): size, filter and wrap settings over real pixels.
using System;

namespace UnityEngine
{
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        [SerializeField] private FilterMode m_FilterMode = FilterMode.Bilinear;
        [SerializeField] private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

        protected Texture() { }

        public virtual int width
        {
            get => 0;
            set => throw new NotSupportedException("Texture width can't be set on this texture type.");
        }

        public virtual int height
        {
            get => 0;
            set => throw new NotSupportedException("Texture height can't be set on this texture type.");
        }

        public FilterMode filterMode { get => m_FilterMode; set => m_FilterMode = value; }

        public TextureWrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }

        // The pixels that Blit and ReadPixels read; null for a texture that holds none.
        internal virtual PixelBuffer Pixels => null;
    }
}
