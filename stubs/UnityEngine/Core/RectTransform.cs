// Stand-in for the engine's RectTransform (UnityEngine): anchors, pivot and size worked out from the parent's rect.
// A root RectTransform with a screen-space Canvas is driven by the screen (Screen size / scale factor);
// a RectTransform under a plain Transform, or a root without a Canvas, has a zero-size parent rect at the origin.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        internal Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        internal Vector2 m_sizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_anchoredPosition;
        internal Vector2 lastSize = new Vector2(float.NaN, float.NaN);

        bool Driven
        {
            get
            {
                if (parentTransform != null || owner == null) return false;
                var c = owner.GetComponent<Canvas>();
                // Every non-world-space canvas is treated here as screen-centred and scaled by
                // scaleFactor. In Unity, a Screen Space - Camera root sits at the camera's plane
                // distance instead.
                return c != null && c.renderMode != RenderMode.WorldSpace;
            }
        }
        float DrivenScale => owner.GetComponent<Canvas>()?.scaleFactor is float f && f > 0f ? f : 1f;
        Vector2 ScreenSize => new Vector2(Screen.width, Screen.height);

        Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        public Vector2 anchorMin { get => Driven ? Vector2.zero : m_anchorMin; set { m_anchorMin = value; Dimensions(); } }
        public Vector2 anchorMax { get => Driven ? Vector2.zero : m_anchorMax; set { m_anchorMax = value; Dimensions(); } }
        public Vector2 pivot { get => Driven ? new Vector2(0.5f, 0.5f) : m_pivot; set { m_pivot = value; Dimensions(); } }
        public Vector2 sizeDelta { get => Driven ? ScreenSize / DrivenScale : m_sizeDelta; set { m_sizeDelta = value; Dimensions(); } }
        public Vector2 anchoredPosition
        {
            get => Driven ? ScreenSize * 0.5f : m_anchoredPosition;
            set { m_anchoredPosition = value; hasChanged = true; }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var d = value - offsetMin;
                m_sizeDelta -= d;
                m_anchoredPosition += Vector2.Scale(d, Vector2.one - m_pivot);
                Dimensions();
            }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var d = value - offsetMax;
                m_sizeDelta += d;
                m_anchoredPosition += Vector2.Scale(d, m_pivot);
                Dimensions();
            }
        }

        // The rect in local space, relative to the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = Driven ? ScreenSize / DrivenScale : Vector2.Scale(ParentRect.size, m_anchorMax - m_anchorMin) + m_sizeDelta;
                var pv = pivot;
                return new Rect(-pv.x * size.x, -pv.y * size.y, size.x, size.y);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            if (Driven) { var s = ScreenSize * 0.5f; return new Vector3(s.x, s.y, 0f); }
            var pr = ParentRect;
            var refPoint = pr.position + Vector2.Scale(pr.size, m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot));
            var p = refPoint + m_anchoredPosition;
            return new Vector3(p.x, p.y, m_localPosition.z);
        }
        internal override void SetLocalPosition(Vector3 v)
        {
            if (Driven) return;
            var pr = ParentRect;
            var refPoint = pr.position + Vector2.Scale(pr.size, m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot));
            m_anchoredPosition = new Vector2(v.x, v.y) - refPoint;
            m_localPosition = new Vector3(0f, 0f, v.z);
        }
        internal override Vector3 GetLocalScale()
        {
            if (!Driven) return m_localScale;
            float f = DrivenScale;
            return new Vector3(f, f, f);
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetLocalCorners with an array that is null or has less than 4 elements."); return; }
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4) { Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements."); return; }
            GetLocalCorners(fourCornersArray);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) fourCornersArray[i] = m.MultiplyPoint3x4(fourCornersArray[i]);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var sd = m_sizeDelta;
            sd[i] = size - ParentRect.size[i] * (m_anchorMax[i] - m_anchorMin[i]);
            sizeDelta = sd;
        }

        internal override void OnParentChanged() => Dimensions();

        // Sends OnRectTransformDimensionsChange to this and its descendants whose rect size changed.
        internal void Dimensions()
        {
            hasChanged = true;
            CheckDimensions(this);
        }
        internal static void CheckDimensions(Transform t)
        {
            if (t is RectTransform rt)
            {
                var size = rt.rect.size;
                if (size != rt.lastSize)
                {
                    bool first = float.IsNaN(rt.lastSize.x);
                    rt.lastSize = size;
                    if (!first && rt.owner != null && rt.owner.activeInHierarchy)
                        MessageDispatch.Send(rt.owner, "OnRectTransformDimensionsChange");
                }
            }
            for (int i = 0; i < t.children.Count; i++) CheckDimensions(t.children[i]);
        }
    }
}
