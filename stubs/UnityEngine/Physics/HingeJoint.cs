// Stand-in for the engine's HingeJoint (UnityEngine): holds its motor, limits and spring settings; angle and
// velocity are measured from the two bodies (the stand-in does not drive the hinge).
using System;

namespace UnityEngine
{
    public class HingeJoint : Joint
    {
        [SerializeField] private bool m_UseMotor;
        [SerializeField] private JointMotor m_Motor;
        [SerializeField] private bool m_UseLimits;
        [SerializeField] private JointLimits m_Limits;
        [SerializeField] private bool m_UseSpring;
        [SerializeField] private JointSpring m_Spring;
        [SerializeField] private bool m_UseAcceleration;
        [SerializeField] private bool m_ExtendedLimits;

        private bool hasStart;
        private Quaternion startRelative = Quaternion.identity;

        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public JointMotor motor { get => m_Motor; set => m_Motor = value; }
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }
        public JointLimits limits { get => m_Limits; set => m_Limits = value; }
        public bool useSpring { get => m_UseSpring; set => m_UseSpring = value; }
        public JointSpring spring { get => m_Spring; set => m_Spring = value; }
        public bool useAcceleration { get => m_UseAcceleration; set => m_UseAcceleration = value; }
        public bool extendedLimits { get => m_ExtendedLimits; set => m_ExtendedLimits = value; }

        // This body's rotation relative to the connected body (or the world).
        private Quaternion Relative()
        {
            Quaternion own = transform.rotation;
            Rigidbody other = connectedBody;
            return other != null ? Quaternion.Inverse(other.transform.rotation) * own : own;
        }

        /// Degrees turned about the axis since the joint was connected (its first physics step), in -180..180.
        public float angle
        {
            get
            {
                if (!hasStart) { startRelative = Relative(); hasStart = true; }
                Quaternion delta = Quaternion.Inverse(startRelative) * Relative();
                Vector3 a = axis.normalized;
                float along = delta.x * a.x + delta.y * a.y + delta.z * a.z;
                float degrees = 2f * (float)Math.Atan2(along, delta.w) * Mathf.Rad2Deg;
                if (degrees > 180f) degrees -= 360f;
                if (degrees < -180f) degrees += 360f;
                return degrees;
            }
        }

        /// Degrees per second about the axis, from the bodies' angular velocities.
        public float velocity
        {
            get
            {
                Rigidbody own = GetComponent<Rigidbody>();
                Vector3 w = own != null ? own.angularVelocity : Vector3.zero;
                Rigidbody other = connectedBody;
                if (other != null) w -= other.angularVelocity;
                return Vector3.Dot(w, transform.rotation * axis.normalized) * Mathf.Rad2Deg;
            }
        }

        private protected override void OnConnect() => hasStart = false;

        internal override void BeforeStep()
        {
            base.BeforeStep();
            if (!hasStart) { startRelative = Relative(); hasStart = true; }
        }
    }
}
