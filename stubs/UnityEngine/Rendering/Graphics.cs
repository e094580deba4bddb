// Stand-in for the engine's Graphics (UnityEngine): Blit copies pixels; a material pass changes nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null, -1);

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
            // A null dest is the screen; dest becomes the active target, as in the engine.
            PixelBuffer dst = dest != null ? dest.Pixels : Screen.Buffer;
            PixelBuffer src = source != null ? source.Pixels : null;
            if (src != null) dst.BlitFrom(src);
            RenderTexture.active = dest;
        }
    }
}
