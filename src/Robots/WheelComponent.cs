using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// A driven wheel on its hinge. The drive turns it each physics step at the speed its rim moves
    /// over the ground, and it counts one encoder tick for every degree it turns (negative
    /// backwards).
    /// </summary>
    [RequireComponent(typeof(HingeJoint))]
    public class WheelComponent : RobotComponent
    {
        private const float TicksPerDegree = 1f;

        // Top rim speed in m/s and top turning speed in rpm.
        [SerializeField] private float maxSpeed;
        [SerializeField] private int maxRpm;

        private Rigidbody body;
        private float turnedDegrees;

        /// <summary>
        /// Wheel radius in metres, from its sphere collider.
        /// </summary>
        public float Radius => GetComponent<SphereCollider>().radius * transform.lossyScale.x;

        /// <summary>
        /// Top rim speed in m/s: the configured speed, or less where the rpm limit is lower.
        /// </summary>
        public float MaxSpeed => Mathf.Min(maxSpeed, maxRpm / 60f * 2f * Mathf.PI * Radius);

        public int EncoderTicks => (int)(turnedDegrees * TicksPerDegree);

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        public void Configure(float maxSpeed, int maxRpm, bool useMotor, bool useLimits)
        {
            this.maxSpeed = maxSpeed;
            this.maxRpm = maxRpm;

            HingeJoint hinge = GetComponent<HingeJoint>();
            hinge.useMotor = useMotor;
            hinge.useLimits = useLimits;
        }

        /// <summary>
        /// Turns the wheel for one step of dt seconds with its rim at speed m/s (forward
        /// positive): it spins about its axle, the hinge's x axis.
        /// </summary>
        public void Turn(float speed, float dt)
        {
            float degreesPerSecond = speed / Radius * Mathf.Rad2Deg;
            turnedDegrees += degreesPerSecond * dt;
            body.angularVelocity = transform.right * (degreesPerSecond * Mathf.Deg2Rad);
        }
    }
}
