// Stand-in for the engine's CanvasScaler (UnityEngine.UI): its settings give the scale factor of the Canvas on its object.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected float m_ReferencePixelsPerUnit = 100f;
        [SerializeField] protected float m_ScaleFactor = 1f;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] protected float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get => m_UiScaleMode; set => m_UiScaleMode = value; }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Mathf.Max(0.01f, value); }
        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                // A zero reference axis would divide by zero.
                const float minimum = 0.00001f;
                m_ReferenceResolution = new Vector2(value.x > minimum || value.x < -minimum ? value.x : minimum,
                    value.y > minimum || value.y < -minimum ? value.y : minimum);
            }
        }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set => m_ScreenMatchMode = value; }
        public float matchWidthOrHeight { get => m_MatchWidthOrHeight; set => m_MatchWidthOrHeight = value; }

        // The factor the canvas gets: the set factor, or the screen against the reference resolution.
        // A world-space canvas keeps 1; there is no display DPI here, so physical size keeps 1 too.
        internal float ComputeScaleFactor(Canvas canvas)
        {
            if (canvas.renderMode == RenderMode.WorldSpace) return 1f;
            switch (m_UiScaleMode)
            {
                case ScaleMode.ConstantPixelSize:
                    return m_ScaleFactor;
                case ScaleMode.ScaleWithScreenSize:
                {
                    float w = Screen.width, h = Screen.height;
                    float rx = w / m_ReferenceResolution.x, ry = h / m_ReferenceResolution.y;
                    switch (m_ScreenMatchMode)
                    {
                        case ScreenMatchMode.Expand: return Mathf.Min(rx, ry);
                        case ScreenMatchMode.Shrink: return Mathf.Max(rx, ry);
                        default:
                            // A blend in log space: 0 matches the width, 1 the height.
                            return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(rx, 2f), Mathf.Log(ry, 2f), m_MatchWidthOrHeight));
                    }
                }
                default:
                    return 1f;
            }
        }
    }
}
