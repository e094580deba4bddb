// Stand-in for the engine's CapsuleCollider (UnityEngine): a capsule (center, radius, height, direction 0/1/2
// for the local x/y/z axis); the height is scaled by the axis' scale, the radius by the larger other scale.
using System;

namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public int direction { get => m_Direction; set => m_Direction = value; }

        // The segment's world end points and the world radius.
        private void WorldShape(out Vector3 p0, out Vector3 p1, out float r)
        {
            Vector3 scale = ShapeMath.Abs(transform.lossyScale);
            int axis = m_Direction < 0 || m_Direction > 2 ? 1 : m_Direction;
            float axisScale = scale[axis];
            float sideScale = Math.Max(scale[(axis + 1) % 3], scale[(axis + 2) % 3]);
            r = Math.Abs(m_Radius) * sideScale;
            float halfSegment = Math.Max(0f, Math.Abs(m_Height) * axisScale * 0.5f - r);
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 worldAxis = transform.rotation * ShapeMath.Axis(axis);
            p0 = c - worldAxis * halfSegment;
            p1 = c + worldAxis * halfSegment;
        }

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            WorldShape(out Vector3 p0, out Vector3 p1, out float r);
            return ShapeMath.RayCapsule(origin, direction, p0, p1, r, out distance, out normal);
        }

        internal override Bounds WorldBounds()
        {
            WorldShape(out Vector3 p0, out Vector3 p1, out float r);
            return ShapeMath.CapsuleBounds(p0, p1, r);
        }
    }
}
