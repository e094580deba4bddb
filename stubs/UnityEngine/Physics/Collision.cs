// Stand-in for the engine's Collision (UnityEngine): the data of a collision message. The stand-in has no
// collision response, so it never raises OnCollision* and makes none of these; the type exists for callers.
namespace UnityEngine
{
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider == null ? null : collider.gameObject;
    }
}
