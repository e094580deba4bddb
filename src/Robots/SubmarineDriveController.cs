using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Moves a submarine by its thrusters, which programs drive as motors: motor 0 is thruster 1
    /// of the robot file, and so on. Each physics step every thruster pushes the body at its own
    /// position, so off-centre thrusters also turn it.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class SubmarineDriveController : DriveController, IMotor
    {
        // By thruster number less one; numbers the file skips stay null.
        [SerializeField] private List<ThrusterComponent> thrusters = new List<ThrusterComponent>();

        private Rigidbody body;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        public void InitializeThrusters(List<ThrusterComponent> thrusters)
        {
            this.thrusters = thrusters;
        }

        private void FixedUpdate()
        {
            if (body.isKinematic) return;

            foreach (ThrusterComponent thruster in thrusters)
            {
                if (thruster != null && thruster.Speed != 0)
                    body.AddForceAtPosition(thruster.transform.forward * thruster.Thrust, thruster.transform.position);
            }
        }

        private ThrusterComponent GetThruster(int motor)
        {
            return motor >= 0 && motor < thrusters.Count ? thrusters[motor] : null;
        }

        /// <summary>
        /// Speed in percent of the thruster's top rpm, -100 to 100.
        /// </summary>
        public void DriveMotor(int motor, int speed)
        {
            ThrusterComponent thruster = GetThruster(motor);
            if (thruster != null)
                thruster.Speed = speed;
        }

        public int ReadEncoder(int motor)
        {
            ThrusterComponent thruster = GetThruster(motor);
            return thruster != null ? thruster.EncoderTicks : 0;
        }

        public override void HandleDelete()
        {
            foreach (ThrusterComponent thruster in thrusters)
            {
                if (thruster != null)
                    thruster.Speed = 0;
            }

            if (!body.isKinematic)
            {
                body.linearVelocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
        }
    }
}
