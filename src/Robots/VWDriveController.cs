using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Base for the drives steered by linear and angular speed (m/s, deg/s clockwise positive, as
    /// Speed2D): the commanded speed, the move that ends by itself (straight, turn, arc) and the
    /// pose kept by the odometry. Each physics step the drive works out the speeds it drives at
    /// and moves the body with Advance.
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(OdometryComponent))]
    public abstract class VWDriveController : DriveController, IVWDrive
    {
        protected Rigidbody body;
        private OdometryComponent odometry;

        // Commanded speed: m/s forward, deg/s clockwise.
        protected float linear;
        protected float angular;

        // The running move: what is left of it, in m, or in radians for a turn.
        protected bool moving;
        private bool turning;
        private float remaining;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
            odometry = GetComponent<OdometryComponent>();
        }

        /// <summary>
        /// Moves the body at v m/s and w deg/s for one physics step of dt seconds, counts the step
        /// off the running move and dead-reckons the odometry. Returns the speeds driven, less
        /// than v and w on the step that ends a move.
        /// </summary>
        protected Speed2D Advance(float v, float w, float dt)
        {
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
            return new Speed2D(v, w);
        }

        protected virtual void Stop()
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

        public abstract void VWTurn(float angle, float speed);

        public void VWCurve(float distance, float angle, float speed)
        {
            // Turning by angle over the arc's length: the heading changes angle / length per metre.
            float turnRate = distance != 0f ? -angle / Mathf.Abs(distance) * Mathf.Abs(speed) * Mathf.Rad2Deg : 0f;
            StartMove(false, Mathf.Abs(distance), Mathf.Sign(distance) * Mathf.Abs(speed), turnRate);
        }

        protected void StartMove(bool turn, float length, float linearSpeed, float angularSpeed)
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
            if (!body.isKinematic)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
    }
}
