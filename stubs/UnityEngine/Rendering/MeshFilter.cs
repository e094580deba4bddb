// Stand-in for the engine's MeshFilter (UnityEngine): the mesh a renderer would draw.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh { get => m_Mesh; set => m_Mesh = value; }

        // A copy for this filter on first access (a new empty mesh when none is set), as the engine does.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && ReferenceEquals(m_Mesh.instanceOwner, this)) return m_Mesh;
                m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                m_Mesh.instanceOwner = this;
                return m_Mesh;
            }
            set => m_Mesh = value;
        }
    }
}
