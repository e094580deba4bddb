// Stand-in for the engine's TrailRenderer (UnityEngine): settings held; no trail is recorded or drawn.
namespace UnityEngine
{
    public sealed class TrailRenderer : Renderer
    {
        [SerializeField] private float m_Time = 5f, m_StartWidth = 1f, m_EndWidth = 1f, m_MinVertexDistance = 0.1f;
        [SerializeField] private Color m_StartColor = Color.white, m_EndColor = Color.white;

        public float time { get => m_Time; set => m_Time = value; }
        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public float minVertexDistance { get => m_MinVertexDistance; set => m_MinVertexDistance = value; }
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }

        /// <summary>
        /// Does nothing here, since no points are kept; Unity's Clear removes every point of the
        /// trail.
        /// </summary>
        public void Clear() { }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = default;
            return false;
        }
    }
}
