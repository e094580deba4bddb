// Stand-in for the engine's SphereCollider (UnityEngine): a sphere (center, radius), the radius scaled by the
// largest absolute lossyScale component.
namespace UnityEngine
{
    /// <summary>
    /// Ray hits and bounds use the centre through the transform and the radius times the largest
    /// absolute lossyScale axis.
    /// </summary>
    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }

        private float WorldRadius() => System.Math.Abs(m_Radius) * ShapeMath.MaxAbs(transform.lossyScale);

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal) =>
            ShapeMath.RaySphere(origin, direction, transform.TransformPoint(m_Center), WorldRadius(), out distance, out normal);

        internal override Bounds WorldBounds()
        {
            float r = WorldRadius();
            return new Bounds(transform.TransformPoint(m_Center), new Vector3(2f * r, 2f * r, 2f * r));
        }
    }
}
