using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Differential drive on two wheels. A held speed (linear m/s, angular deg/s clockwise
    /// positive, as Speed2D) or a move that ends by itself (straight, turn on the spot, arc) sets
    /// the body's velocities each physics step; the wheels turn to match and the odometry
    /// dead-reckons the pose from the same speeds.
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(OdometryComponent))]
    public class VWDifferentialDriveController : DriveController, IVWDrive, IMotor
    {
        [SerializeField] private WheelComponent leftWheel;
        [SerializeField] private WheelComponent rightWheel;

        private Rigidbody body;
        private OdometryComponent odometry;

        // Current speed: m/s forward, deg/s clockwise.
        private float linear;
        private float angular;

        // The running move: what is left of it, in m, or in radians for a turn.
        private bool moving;
        private bool turning;
        private float remaining;

        /// <summary>
        /// Distance between the wheels in metres.
        /// </summary>
        private float Track => Vector3.Distance(leftWheel.transform.position, rightWheel.transform.position);

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
            odometry = GetComponent<OdometryComponent>();
        }

        /// <summary>
        /// Motor 0 is the left wheel and motor 1 the right one.
        /// </summary>
        public void ConfigureWheels(WheelComponent left, WheelComponent right)
        {
            leftWheel = left;
            rightWheel = right;
        }

        private void FixedUpdate()
        {
            // A body the user is placing is kinematic; the drive waits until it is put down.
            if (body.isKinematic) return;

            float dt = Time.fixedDeltaTime;
            float v = linear;
            float w = angular;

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
                    Stop();
            }

            // Along the heading halfway through the step, as the odometry integrates it.
            Vector3 heading = Quaternion.AngleAxis(w * dt * 0.5f, Vector3.up) * transform.forward;
            Vector3 velocity = heading * v;
            velocity.y = body.linearVelocity.y;
            body.linearVelocity = velocity;

            Vector3 spin = body.angularVelocity;
            spin.y = w * Mathf.Deg2Rad;
            body.angularVelocity = spin;

            odometry.UpdateOdometry2D(v, w, dt);

            // Turning clockwise, the left wheel runs faster than the right one.
            float wheelDifference = w * Mathf.Deg2Rad * Track * 0.5f;
            leftWheel.Turn(v + wheelDifference, dt);
            rightWheel.Turn(v - wheelDifference, dt);
        }

        private void Stop()
        {
            moving = false;
            linear = 0f;
            angular = 0f;
        }

        /// <summary>
        /// Linear m/s and angular deg/s clockwise positive, the same sign as VWSetSpeed.
        /// </summary>
        public void Drive(float linear, float angular)
        {
            VWSetSpeed(new Speed2D(linear, angular));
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

        public void VWTurn(float angle, float speed)
        {
            // Counter-clockwise positive in, clockwise positive deg/s kept.
            StartMove(true, Mathf.Abs(angle), 0f, -Mathf.Sign(angle) * Mathf.Abs(speed) * Mathf.Rad2Deg);
        }

        public void VWCurve(float distance, float angle, float speed)
        {
            // Turning by angle over the arc's length: the heading changes angle / length per metre.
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

        /// <summary>
        /// Speed in percent of the wheel's top speed. The other wheel keeps its speed, so the
        /// robot's linear and angular speed follow from the two; a running move ends.
        /// </summary>
        public void DriveMotor(int motor, int speed)
        {
            if (motor < 0 || motor > 1) return;

            float half = angular * Mathf.Deg2Rad * Track * 0.5f;
            float left = linear + half;
            float right = linear - half;
            if (motor == 0) left = speed / 100f * leftWheel.MaxSpeed;
            else right = speed / 100f * rightWheel.MaxSpeed;

            moving = false;
            linear = (left + right) * 0.5f;
            angular = (left - right) / Track * Mathf.Rad2Deg;
        }

        public int ReadEncoder(int motor)
        {
            if (motor == 0) return leftWheel.EncoderTicks;
            if (motor == 1) return rightWheel.EncoderTicks;
            return 0;
        }

        public override void HandleDelete()
        {
            Stop();
            if (!body.isKinematic)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
    }
}
