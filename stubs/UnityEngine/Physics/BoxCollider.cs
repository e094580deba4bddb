// Stand-in for the engine's BoxCollider (UnityEngine): an oriented box (center, size) scaled by lossyScale.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        private Vector3 WorldHalf() => ShapeMath.Abs(Vector3.Scale(m_Size, transform.lossyScale)) * 0.5f;

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) =>
            ShapeMath.RayBox(origin, direction, transform.TransformPoint(m_Center), transform.rotation, WorldHalf(), out distance, out normal);

        internal override Bounds WorldBounds() =>
            ShapeMath.BoxBounds(transform.TransformPoint(m_Center), transform.rotation, WorldHalf());
    }
}
