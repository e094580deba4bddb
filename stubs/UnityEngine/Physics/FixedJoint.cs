// Stand-in for the engine's FixedJoint (UnityEngine): keeps the connected body's pose fixed relative to this
// body, as it was when connected, so what a gripper holds moves with it.
namespace UnityEngine
{
    public class FixedJoint : Joint
    {
        internal override void PhysicsStep(float dt)
        {
            base.PhysicsStep(dt);
            Rigidbody body = connectedBody;
            if (IsBroken || body == null || !RelativePose(out Vector3 position, out Quaternion rotation)) return;
            Transform own = transform;
            body.transform.SetPositionAndRotation(own.position + own.rotation * position, own.rotation * rotation);
        }
    }
}
