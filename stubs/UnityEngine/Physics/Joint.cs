// Stand-in for the engine's Joint (UnityEngine): the settings every joint holds. The stand-in simulates no
// joint forces; FixedJoint carries its connected body along (see FixedJoint).
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        [SerializeField] private Rigidbody m_ConnectedBody;
        [SerializeField] private Vector3 m_ConnectedAnchor = Vector3.zero;
        [SerializeField] private bool m_AutoConfigureConnectedAnchor = true;
        [SerializeField] private bool m_EnableCollision;
        [SerializeField] private float m_BreakForce = float.PositiveInfinity;
        [SerializeField] private float m_BreakTorque = float.PositiveInfinity;

        // The connected body's pose in this body's frame, taken when the connection is made.
        private bool hasRelativePose, broken;
        private Vector3 relativePosition;
        private Quaternion relativeRotation = Quaternion.identity;

        public Rigidbody connectedBody
        {
            get => m_ConnectedBody;
            set
            {
                m_ConnectedBody = value;
                hasRelativePose = false;
                RecordRelativePose();
                OnConnect();
            }
        }

        public Vector3 connectedAnchor { get => m_ConnectedAnchor; set => m_ConnectedAnchor = value; }
        public bool autoConfigureConnectedAnchor { get => m_AutoConfigureConnectedAnchor; set => m_AutoConfigureConnectedAnchor = value; }
        public bool enableCollision { get => m_EnableCollision; set => m_EnableCollision = value; }
        public float breakForce { get => m_BreakForce; set => m_BreakForce = value; }
        public float breakTorque { get => m_BreakTorque; set => m_BreakTorque = value; }

        internal bool RelativePose(out Vector3 position, out Quaternion rotation)
        {
            RecordRelativePose();
            position = relativePosition;
            rotation = relativeRotation;
            return hasRelativePose;
        }

        private void RecordRelativePose()
        {
            if (hasRelativePose || m_ConnectedBody == null || gameObject == null) return;
            Transform own = transform, other = m_ConnectedBody.transform;
            Quaternion inverse = Quaternion.Inverse(own.rotation);
            relativePosition = inverse * (other.position - own.position);
            relativeRotation = inverse * other.rotation;
            hasRelativePose = true;
        }

        internal bool IsBroken => broken;

        private protected virtual void OnConnect() { }

        /// Each physics step, before the bodies move: a joint made or connected without the setter (a clone)
        /// takes its starting pose now.
        internal virtual void BeforeStep() => RecordRelativePose();

        /// Each physics step, after the bodies moved. A joint with a zero break limit breaks (the engine breaks
        /// it at the first force; holding anything needs one) and is destroyed, releasing its body.
        internal virtual void PhysicsStep(float dt)
        {
            if (broken || m_ConnectedBody == null) return;
            if (m_BreakForce <= 0f || m_BreakTorque <= 0f)
            {
                broken = true;
                Destroy(this);
            }
        }
    }
}
