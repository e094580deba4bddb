// Stand-in for the engine's HingeJoint (UnityEngine): holds its motor, limits and spring settings; angle and
// velocity are measured from the two bodies (the stand-in does not drive the hinge).
using System;

namespace UnityEngine
{
    public class HingeJoint : Joint
    {
        [SerializeField] private bool m_UseMotor;
        [SerializeField] private bool m_UseLimits;

        private bool hasStart;
        private Quaternion startRelative = Quaternion.identity;

        public bool useMotor { get => m_UseMotor; set => m_UseMotor = value; }
        public bool useLimits { get => m_UseLimits; set => m_UseLimits = value; }

        // This body's rotation relative to the connected body (or the world).
        private Quaternion Relative()
        {
            Quaternion own = transform.rotation;
            Rigidbody other = connectedBody;
            return other != null ? Quaternion.Inverse(other.transform.rotation) * own : own;
        }

        private protected override void OnConnect() => hasStart = false;

        internal override void BeforeStep()
        {
            base.BeforeStep();
            if (!hasStart) { startRelative = Relative(); hasStart = true; }
        }
    }
}
