// Stand-in for the engine's RaycastHit (UnityEngine): what a ray query found.
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Collider hitCollider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get => hitCollider; internal set => hitCollider = value; }
        public Transform transform => hitCollider == null ? null : hitCollider.transform;
    }
}
