using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Differential drive on two wheels. A held speed (linear m/s, angular deg/s clockwise
    /// positive, as Speed2D) or a move that ends by itself (straight, turn on the spot, arc) sets
    /// the body's velocities each physics step; the wheels turn to match and the odometry
    /// dead-reckons the pose from the same speeds.
    /// </summary>
    public class VWDifferentialDriveController : VWDriveController, IMotor
    {
        [SerializeField] private WheelComponent leftWheel;
        [SerializeField] private WheelComponent rightWheel;

        /// <summary>
        /// Distance between the wheels in metres.
        /// </summary>
        private float Track => Vector3.Distance(leftWheel.transform.position, rightWheel.transform.position);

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
            Speed2D driven = Advance(linear, angular, dt);

            // Turning clockwise, the left wheel runs faster than the right one.
            float wheelDifference = driven.angular * Mathf.Deg2Rad * Track * 0.5f;
            leftWheel.Turn(driven.linear + wheelDifference, dt);
            rightWheel.Turn(driven.linear - wheelDifference, dt);
        }

        /// <summary>
        /// Linear m/s and angular deg/s clockwise positive, the same sign as VWSetSpeed.
        /// </summary>
        public void Drive(float linear, float angular)
        {
            VWSetSpeed(new Speed2D(linear, angular));
        }

        public override void VWTurn(float angle, float speed)
        {
            // Counter-clockwise positive in, clockwise positive deg/s kept.
            StartMove(true, Mathf.Abs(angle), 0f, -Mathf.Sign(angle) * Mathf.Abs(speed) * Mathf.Rad2Deg);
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
    }
}
