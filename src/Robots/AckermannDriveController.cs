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
    public class AckermannDriveController : VWDriveController
    {
        [SerializeField] private float wheelbase = 2f;
        [SerializeField] private float maxLinearVelocity = 1f;
        [SerializeField] private float maxSteerAngle = 45f;
        [SerializeField] private float maxAcceleration = 1f;

        // The speed the car has reached.
        private float reachedSpeed;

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

            Advance(reachedSpeed, yawRate, dt);
        }

        protected override void Stop()
        {
            base.Stop();
            reachedSpeed = 0f;
        }

        /// <summary>
        /// Drives forward on the tightest circle at the given turn rate until the heading has
        /// changed by the angle.
        /// </summary>
        public override void VWTurn(float angle, float speed)
        {
            float minRadius = wheelbase / Mathf.Tan(maxSteerAngle * Mathf.Deg2Rad);
            StartMove(true, Mathf.Abs(angle), Mathf.Abs(speed) * minRadius, -Mathf.Sign(angle) * Mathf.Abs(speed) * Mathf.Rad2Deg);
        }
    }
}
