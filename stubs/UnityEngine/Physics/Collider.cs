// Stand-in for the engine's Collider (UnityEngine): a shape on a GameObject for ray queries and triggers.
// Each subclass gives its world shape; there is no collision response.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private PhysicsMaterial m_Material;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        // The engine's material getter copies the shared one; the stand-in keeps one instance.
        public PhysicsMaterial material { get => m_Material; set => m_Material = value; }

        /// The Rigidbody on this object or its nearest parent that has one.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// World axis-aligned box around the oriented shape.
        public Bounds bounds => WorldBounds();

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            return RaycastShape(ray.origin, ray.direction, maxDistance, out hitInfo);
        }

        // Shape hooks. direction is a unit vector; a ray starting inside the shape does not hit it.
        internal virtual bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        internal bool RaycastShape(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = default;
            float length = direction.magnitude;
            if (length < 1e-12f || float.IsNaN(length)) return false;
            direction /= length;
            if (!Intersect(origin, direction, out float distance, out Vector3 normal) || distance > maxDistance) return false;
            hitInfo.collider = this;
            hitInfo.distance = distance;
            hitInfo.point = origin + direction * distance;
            hitInfo.normal = normal;
            return true;
        }
    }
}
