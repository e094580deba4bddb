// Stand-in for the engine's RaycastResult (UnityEngine.EventSystems): one object found under a pointer.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
    }
}
