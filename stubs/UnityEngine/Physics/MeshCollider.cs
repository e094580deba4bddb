// Stand-in for the engine's MeshCollider (UnityEngine): treated as the oriented box of its mesh's bounds.
// Without a mesh set it uses the MeshFilter's mesh on the same object, as the engine fills it in.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        [SerializeField] private Mesh m_Mesh;
        private bool meshAssigned;

        public Mesh sharedMesh
        {
            get
            {
                if (m_Mesh == null && !meshAssigned)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    if (filter != null) m_Mesh = filter.sharedMesh;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; meshAssigned = true; }
        }

        private bool LocalBox(out Bounds box)
        {
            Mesh mesh = sharedMesh;
            box = mesh == null ? default : mesh.bounds;
            return mesh != null;
        }

        private Vector3 WorldHalf(Bounds box) => ShapeMath.Abs(Vector3.Scale(box.size, transform.lossyScale)) * 0.5f;

        internal override bool Intersect(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            if (!LocalBox(out Bounds box)) return false;
            return ShapeMath.RayBox(origin, direction, transform.TransformPoint(box.center), transform.rotation, WorldHalf(box), out distance, out normal);
        }

        internal override Bounds WorldBounds()
        {
            if (!LocalBox(out Bounds box)) return base.WorldBounds();
            return ShapeMath.BoxBounds(transform.TransformPoint(box.center), transform.rotation, WorldHalf(box));
        }
    }
}
