using UnityEngine;

namespace EyeSim.Robots
{
    // Component that performs smooth rotational motion along an axis for Revolute Joints
    public class RevoluteComponent : MonoBehaviour
    {
        public float minAngle;
        public float maxAngle;
        /// <summary>
        /// rotationSpeed is in degrees per second; 90 at SpeedScale 1 turns 180 degrees in 2 s.
        /// </summary>
        public float rotationSpeed = 90f; // Rotational degrees per second

        // Global simulation speed scale for revolute joints.
        // Set to 1.0 for real-time.
        public static float SpeedScale = 1f;

        public float currentAngle;
        [SerializeField] private float targetAngle;

        [SerializeField] private Vector3 rotationAxis;
        [SerializeField] private Transform jointAnchor; // The transform moving rotationally

        public void Initialize(Transform anchor, Vector3 axis, float min, float max, float initial)
        {
            jointAnchor = anchor;
            rotationAxis = axis.normalized;
            minAngle = min;
            maxAngle = max;
            currentAngle = initial;
            targetAngle = initial;
            ApplyRotation();
        }

        /// <summary>
        /// Commands are clamped to 0..255 and mapped linearly from minAngle to maxAngle; with
        /// limits -90..90, a command of 0 gives -90 and 255 gives 90.
        /// </summary>
        public void SetPosition(int commandValue)
        {
            float normalized = Mathf.Clamp(commandValue, 0, 255) / 255f;
            targetAngle = Mathf.Lerp(minAngle, maxAngle, normalized);
        }

        public void SetAngle(float targetAngleDegrees)
        {
            // Degree-based commands are clamped to the angle limits.
            targetAngle = Mathf.Clamp(targetAngleDegrees, minAngle, maxAngle);
        }

        private void Update()
        {
            // Stops within 0.01 degrees. There is no motion while the anchor is unset.
            if (Mathf.Abs(currentAngle - targetAngle) > 0.01f && jointAnchor != null)
            {
                currentAngle = Mathf.MoveTowards(currentAngle, targetAngle, rotationSpeed * SpeedScale * Time.deltaTime);
                ApplyRotation();
            }
        }

        private void ApplyRotation()
        {
            if (jointAnchor != null)
            {
                // Overwrites the local rotation, discarding any rotation set earlier on this
                // transform.
                jointAnchor.localRotation = Quaternion.AngleAxis(currentAngle, rotationAxis);
            }
        }
    }
}
