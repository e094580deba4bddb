using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace EyeSim.UI
{
    /// <summary>
    /// Keeps a windowed player large enough that the whole UI stays usable —
    /// on a display too small for it, as much as the display allows.
    /// Fullscreen modes are left alone; this applies to windowed mode only.
    /// </summary>
    public class MinimumScreenSize : MonoBehaviour
    {
        /// <summary>
        /// Minimum window size in pixels. CanvasSizeAtMinimum assumes this same size.
        /// </summary>
        public const int MinWidth = 1080;
        public const int MinHeight = 720;

        float nextAttempt;

        // Creates the persistent object that enforces the minimum size.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        static void Create()
        {
            var go = new GameObject("MinimumScreenSize");
            // Survives scene loads, so this single instance enforces the size for the whole
            // session.
            DontDestroyOnLoad(go);
            go.AddComponent<MinimumScreenSize>();
        }

        void Update()
        {
            if (Screen.fullScreenMode != FullScreenMode.Windowed)
            {
                return;
            }

            // Clamped to the display so a small monitor is never asked for a larger window. On a
            // 1024x768 display the minimum becomes 1024x720.
            int minWidth = Mathf.Min(MinWidth, Display.main.systemWidth);
            int minHeight = Mathf.Min(MinHeight, Display.main.systemHeight);
            if (Screen.width >= minWidth && Screen.height >= minHeight)
            {
                return;
            }

            // Allows at most one resize request per 0.25 s of unscaled time, so a zero time scale
            // does not stall it.
            if (Time.unscaledTime < nextAttempt)
            {
                return;
            }
            nextAttempt = Time.unscaledTime + 0.25f;
            // Only the undersized axis grows, and the other axis keeps its current size.
            Screen.SetResolution(Mathf.Max(Screen.width, minWidth),
                                 Mathf.Max(Screen.height, minHeight),
                                 FullScreenMode.Windowed);
        }

        /// <summary>
        /// The canvas size the UI is laid out at when the window is at its
        /// minimum of 1080x720 pixels, taking the canvas scaler's mode into
        /// account.
        /// </summary>
        public static Vector2 CanvasSizeAtMinimum(CanvasScaler scaler)
        {
            Vector2 size = new Vector2(MinWidth, MinHeight);
            if (scaler == null)
            {
                return size;
            }

            switch (scaler.uiScaleMode)
            {
                case CanvasScaler.ScaleMode.ConstantPixelSize:
                    // The 0.0001 floor prevents division by a zero scale factor.
                    return size / Mathf.Max(0.0001f, scaler.scaleFactor);
                case CanvasScaler.ScaleMode.ScaleWithScreenSize:
                    Vector2 reference = scaler.referenceResolution;
                    float scale;
                    switch (scaler.screenMatchMode)
                    {
                        case CanvasScaler.ScreenMatchMode.Expand:
                            scale = Mathf.Min(size.x / reference.x, size.y / reference.y);
                            break;
                        case CanvasScaler.ScreenMatchMode.Shrink:
                            scale = Mathf.Max(size.x / reference.x, size.y / reference.y);
                            break;
                        case CanvasScaler.ScreenMatchMode.MatchWidthOrHeight:
                        default:
                            // Blends in log space. With a 1920x1080 reference and match 0, scale
                            // is 1080/1920 = 0.5625, giving 1920x1280.
                            scale = Mathf.Pow(2,
                                Mathf.Lerp(Mathf.Log(size.x / reference.x, 2), Mathf.Log(size.y / reference.y, 2), scaler.matchWidthOrHeight));
                            break;
                    }
                    return size / scale;
                default:
                    return size;
            }
        }
    }
}
