using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Car steering: the front wheels turn up to the steering limit and the rear axle drives. A
    /// commanded linear and angular speed (m/s, deg/s clockwise positive, as Speed2D) becomes a
    /// speed that ramps at the acceleration limit and a steering angle, which set the body's
    /// velocities each physics step. The car cannot turn on the spot: a turn drives the tightest
    /// circle, and with no speed it does not turn at all.
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(OdometryComponent))]
    public class AckermannDriveController : DriveController, IVWDrive
    {
        [SerializeField] private float wheelbase = 2f;
        [SerializeField] private float maxLinearVelocity = 1f;
        [SerializeField] private float maxSteerAngle = 45f;
        [SerializeField] private float maxAcceleration = 1f;

        private Rigidbody body;
        private OdometryComponent odometry;

        // Commanded speed (m/s, deg/s clockwise) and the speed the car has reached.
        private float linear;
        private float angular;
        private float reachedSpeed;

        // The running move: what is left of it, in m, or in radians for a turn.
        private bool moving;
        private bool turning;
        private float remaining;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
            odometry = GetComponent<OdometryComponent>();
        }

        /// <summary>
        /// Wheelbase in m, top speed in m/s, steering limit in degrees, acceleration limit in
        /// mm/s². The wheels are colliders only, so their diameter takes no part in the motion.
        /// </summary>
        public void Configure(float wheelbase, float maxLinearVelocity, float maxSteerAngle, float wheelDiameter, int maxAcceleration)
        {
            this.wheelbase = wheelbase;
            this.maxLinearVelocity = maxLinearVelocity;
            this.maxSteerAngle = maxSteerAngle;
            this.maxAcceleration = maxAcceleration / 1000f;
        }

        private void FixedUpdate()
        {
            // A body the user is placing is kinematic; the drive waits until it is put down.
            if (body.isKinematic) return;

            float dt = Time.fixedDeltaTime;
            float target = Mathf.Clamp(linear, -maxLinearVelocity, maxLinearVelocity);
            reachedSpeed = Mathf.MoveTowards(reachedSpeed, target, maxAcceleration * dt);

            // Steering for the commanded turn rate at the target speed, within the limit; the
            // turn rate follows from the speed actually reached.
            float yawRate = 0f;
            if (target != 0f)
            {
                float steer = Mathf.Atan(wheelbase * angular * Mathf.Deg2Rad / target) * Mathf.Rad2Deg;
                steer = Mathf.Clamp(steer, -maxSteerAngle, maxSteerAngle);
                yawRate = reachedSpeed * Mathf.Tan(steer * Mathf.Deg2Rad) / wheelbase * Mathf.Rad2Deg;
            }

            float v = reachedSpeed;
            float w = yawRate;
            if (moving)
            {
                // The last step is shortened so the move ends exactly.
                float rate = turning ? Mathf.Abs(w) * Mathf.Deg2Rad : Mathf.Abs(v);
                float step = Mathf.Min(rate * dt, remaining);
                if (step < rate * dt)
                {
                    v *= step / (rate * dt);
                    w *= step / (rate * dt);
                }
                remaining -= step;
                if (remaining <= 0f)
                {
                    Stop();
                    reachedSpeed = 0f;
                }
            }

            Vector3 heading = Quaternion.AngleAxis(w * dt * 0.5f, Vector3.up) * transform.forward;
            Vector3 velocity = heading * v;
            velocity.y = body.linearVelocity.y;
            body.linearVelocity = velocity;

            Vector3 spin = body.angularVelocity;
            spin.y = w * Mathf.Deg2Rad;
            body.angularVelocity = spin;

            odometry.UpdateOdometry2D(v, w, dt);
        }

        private void Stop()
        {
            moving = false;
            linear = 0f;
            angular = 0f;
        }

        public void VWSetSpeed(Speed2D speed)
        {
            moving = false;
            linear = speed.linear;
            angular = speed.angular;
        }

        public Speed2D VWGetSpeed()
        {
            return new Speed2D(linear, angular);
        }

        public void VWSetPosition(Pose2D pose)
        {
            odometry.SetPositionAndOrientation(
                Convert.EyeSimToUnityPosition(new Vector3(pose.x, pose.y, 0f)),
                Convert.EyeSimYawToUnityOrientation(pose.phi));
        }

        public Pose2D VWGetPosition()
        {
            return odometry.pose2D;
        }

        public void VWStraight(float distance, float speed)
        {
            StartMove(false, Mathf.Abs(distance), Mathf.Sign(distance) * Mathf.Abs(speed), 0f);
        }

        /// <summary>
        /// Drives forward on the tightest circle at the given turn rate until the heading has
        /// changed by the angle.
        /// </summary>
        public void VWTurn(float angle, float speed)
        {
            float minRadius = wheelbase / Mathf.Tan(maxSteerAngle * Mathf.Deg2Rad);
            StartMove(true, Mathf.Abs(angle), Mathf.Abs(speed) * minRadius, -Mathf.Sign(angle) * Mathf.Abs(speed) * Mathf.Rad2Deg);
        }

        public void VWCurve(float distance, float angle, float speed)
        {
            float turnRate = distance != 0f ? -angle / Mathf.Abs(distance) * Mathf.Abs(speed) * Mathf.Rad2Deg : 0f;
            StartMove(false, Mathf.Abs(distance), Mathf.Sign(distance) * Mathf.Abs(speed), turnRate);
        }

        private void StartMove(bool turn, float length, float linearSpeed, float angularSpeed)
        {
            moving = true;
            turning = turn;
            remaining = length;
            linear = linearSpeed;
            angular = angularSpeed;
        }

        public float VWRemain()
        {
            return moving ? remaining : 0f;
        }

        public bool VWDone()
        {
            return !moving;
        }

        public override void HandleDelete()
        {
            Stop();
            reachedSpeed = 0f;
            if (!body.isKinematic)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
    }
}
