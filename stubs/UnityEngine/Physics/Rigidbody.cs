// Stand-in for the engine's Rigidbody (UnityEngine): a body that each physics step moves by its velocities.
// Forces change the velocity only; gravity, drag and contacts are not simulated.
using System;

namespace UnityEngine
{
    [DisallowMultipleComponent]
    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private RigidbodyConstraints m_Constraints;
        [SerializeField] private bool m_DetectCollisions = true;

        [SerializeField] private Vector3 centerOfMassLocal;
        private Vector3 linear, angular;
        private Vector3 forceVelocityRate, torqueVelocityRate; // accumulated for the next step, per second
        private bool hasMovePosition, hasMoveRotation;
        private Vector3 movePosition;
        private Quaternion moveRotation = Quaternion.identity;

        public float mass { get => m_Mass; set => m_Mass = Math.Max(value, 1e-7f); }
        public bool useGravity { get => m_UseGravity; set => m_UseGravity = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public bool detectCollisions { get => m_DetectCollisions; set => m_DetectCollisions = value; }
        public RigidbodyConstraints constraints { get => m_Constraints; set => m_Constraints = value; }

        public Vector3 linearVelocity { get => linear; set => linear = value; }
        /// World angular velocity in radians per second.
        public Vector3 angularVelocity { get => angular; set => angular = value; }

        /// Centre of mass in the body's frame (position and rotation, no scale); zero until set.
        public Vector3 centerOfMass { get => centerOfMassLocal; set => centerOfMassLocal = value; }
        public Vector3 worldCenterOfMass => transform.position + transform.rotation * centerOfMassLocal;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: forceVelocityRate += force / m_Mass; break;
                case ForceMode.Acceleration: forceVelocityRate += force; break;
                case ForceMode.Impulse: linear += force / m_Mass; break;
                case ForceMode.VelocityChange: linear += force; break;
            }
        }

        /// Torque is taken per unit of mass (the stand-in has no inertia tensor).
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: torqueVelocityRate += torque / m_Mass; break;
                case ForceMode.Acceleration: torqueVelocityRate += torque; break;
                case ForceMode.Impulse: angular += torque / m_Mass; break;
                case ForceMode.VelocityChange: angular += torque; break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// One physics step: a pending MovePosition/MoveRotation, then (when not kinematic) the accumulated
        /// forces and the motion by the velocities about the centre of mass, with the constraints' axes held.
        internal void Integrate(float dt)
        {
            Transform t = transform;
            if (hasMovePosition || hasMoveRotation)
            {
                Vector3 p = hasMovePosition ? movePosition : t.position;
                Quaternion q = hasMoveRotation ? moveRotation : t.rotation;
                t.SetPositionAndRotation(p, q);
                hasMovePosition = hasMoveRotation = false;
            }
            if (m_IsKinematic)
            {
                forceVelocityRate = torqueVelocityRate = Vector3.zero;
                return;
            }

            linear += forceVelocityRate * dt;
            angular += torqueVelocityRate * dt;
            forceVelocityRate = torqueVelocityRate = Vector3.zero;
            linear = Hold(linear, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
            angular = Hold(angular, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);
            if (IsZero(linear) && IsZero(angular)) return;

            Quaternion rot = t.rotation;
            Vector3 com = t.position + rot * centerOfMassLocal + linear * dt;
            float speed = angular.magnitude;
            if (speed > 0f)
                rot = (Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, angular / speed) * rot).normalized;
            // The pivot goes where the centre of mass lands on its new point.
            t.SetPositionAndRotation(com - rot * centerOfMassLocal, rot);
        }

        private static bool IsZero(Vector3 v) => v.x == 0f && v.y == 0f && v.z == 0f;

        private Vector3 Hold(Vector3 v, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz)
        {
            if ((m_Constraints & fx) != 0) v.x = 0f;
            if ((m_Constraints & fy) != 0) v.y = 0f;
            if ((m_Constraints & fz) != 0) v.z = 0f;
            return v;
        }
    }
}
