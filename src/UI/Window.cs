using UnityEngine;

namespace EyeSim.UI
{
    /// <summary>
    /// A UI window: shown and hidden by activating its GameObject, and kept inside the rect of
    /// its container.
    /// </summary>
    public class Window : MonoBehaviour
    {
        private static readonly Vector3[] Corners = new Vector3[4];

        private RectTransform rectTransform;

        public virtual bool Resizable => true;

        protected virtual void Awake()
        {
            rectTransform = transform as RectTransform;

            // A window that may not be resized has its resize handles switched off.
            if (!Resizable)
            {
                foreach (ResizeHandle handle in GetComponentsInChildren<ResizeHandle>(true))
                    handle.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows the window in front of the other windows of its container.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);
            transform.SetAsLastSibling();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        protected virtual void LateUpdate()
        {
            KeepInside(rectTransform, rectTransform);
        }

        /// <summary>
        /// Moves `moved` so that the `measured` rect (itself or a part of it, such as a title bar)
        /// lies inside the rect of moved's parent. A rect larger than that keeps its top-left corner
        /// inside.
        /// </summary>
        internal static void KeepInside(RectTransform moved, RectTransform measured)
        {
            if (moved == null || measured == null || !(moved.parent is RectTransform area)) return;

            measured.GetWorldCorners(Corners);
            Vector3 min = area.InverseTransformPoint(Corners[0]);
            Vector3 max = area.InverseTransformPoint(Corners[2]);
            Rect bounds = area.rect;

            Vector3 shift = Vector3.zero;
            if (max.x > bounds.xMax) shift.x = bounds.xMax - max.x;
            if (min.x + shift.x < bounds.xMin) shift.x = bounds.xMin - min.x;
            if (min.y < bounds.yMin) shift.y = bounds.yMin - min.y;
            if (max.y + shift.y > bounds.yMax) shift.y = bounds.yMax - max.y;

            if (shift != Vector3.zero) moved.localPosition += shift;
        }
    }
}
