// Stand-in for the engine's Screen, FullScreenMode and Display (UnityEngine): a 1920x1080 window until SetResolution, and its pixels.
namespace UnityEngine
{
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public static class Screen
    {
        private static int w = 1920, h = 1080;
        private static PixelBuffer buffer;

        public static int width => w;
        public static int height => h;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            if (width > 0) w = width;
            if (height > 0) h = height;
            fullScreenMode = fullscreenMode;
        }

        // The screen's pixels: what cameras without a target texture and Blit to null fill.
        internal static PixelBuffer Buffer
        {
            get
            {
                if (buffer == null || buffer.Width != w || buffer.Height != h)
                    buffer = new PixelBuffer(w, h, new Color32(0, 0, 0, 255));
                return buffer;
            }
        }
    }

    public class Display
    {
        private static Display mainDisplay;

        private Display() { }

        public static Display main => mainDisplay ??= new Display();

        public int systemWidth => 1920;
        public int systemHeight => 1080;
    }
}
