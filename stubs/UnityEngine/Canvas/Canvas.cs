// Stand-in for the engine's Canvas (UnityEngine): the root of a UI hierarchy; holds its settings and
// works out its root canvas and scale factor (from a CanvasScaler on it). Nothing is drawn.
using UnityEngine.UI;

namespace UnityEngine
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        private float scale = 1f;
        private float refPixelsPerUnit = 100f;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }

        // The top-most Canvas up the hierarchy (this one when none is above it).
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        public bool isRootCanvas => rootCanvas == this;

        // A nested canvas takes its root's factor; a root canvas takes it from its CanvasScaler, else the set value.
        public float scaleFactor
        {
            get
            {
                if (!isRootCanvas) return rootCanvas.scaleFactor;
                var scaler = GetComponent<CanvasScaler>();
                if (scaler != null && scaler.enabled) return scaler.ComputeScaleFactor(this);
                return scale;
            }
            set => scale = value;
        }

        public float referencePixelsPerUnit
        {
            get
            {
                var scaler = GetComponent<CanvasScaler>();
                if (scaler != null && scaler.enabled) return scaler.referencePixelsPerUnit;
                return refPixelsPerUnit;
            }
            set => refPixelsPerUnit = value;
        }
    }
}
