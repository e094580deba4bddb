/*
 * Keeps an odometry pose that callers integrate from velocities, separate from the true pose
 * measured against the transform pose captured at Awake or Reset. Each Reset zeroes the odometry
 * position and orientation. UpdateOdometry2D and UpdateOdometry add one time step of motion.
 */
using UnityEngine;
using EyeSim.Utils.Extensions;

namespace EyeSim.Robots
{
    [RequireComponent(typeof(Transform))]
    public class OdometryComponent : RobotComponent
    {
        public Vector3 position { get; private set; }
        public Quaternion orientation { get; private set; }

        public float yaw => (orientation.eulerAngles.y);

        // Pose from the odometry's perspective
        public Pose2D pose2D => Pose2D.FromUnityCoordinates(position, orientation);

        // Actual global pose of the robot
        public Pose2D truePose2D => Pose2D.FromUnityCoordinates(
            transform.position - positionOrigin,
            transform.rotation * Quaternion.Inverse(orientationOrigin));

        private Transform transform;

        private Vector3 positionOrigin;
        private Quaternion orientationOrigin;

        private void Awake()
        {
            transform = GetComponent<Transform>();

            Reset();
        }

        public void Reset()
        {
            position = Vector3.zero;
            orientation = Quaternion.identity;

            // Capturing the current transform pose as origin makes truePose2D report movement
            // since this reset.
            positionOrigin = transform.position;
            orientationOrigin = transform.rotation;
        }

        public void SetPositionAndOrientation(Vector3 position, Quaternion orientation)
        {
            this.position = position;
            this.orientation = orientation;
        }

        public void SetPosition(Vector3 position)
        {
            this.position = position;
        }

        public void SetOrientation(Quaternion orientation)
        {
            this.orientation = orientation;
        }

        public void AddPosition(Vector3 movement)
        {
            position += movement;
        }

        public void AddRotation(Quaternion rotation)
        {
            orientation *= rotation;
        }

        public void UpdateOdometry2D(float v, float w, float dt)
        {
            float x, y;
            // Heading is taken halfway through the step's turn; yaw is in degrees with sin on x
            // and cos on z. At yaw 0, w = 0, v = 1 and dt = 0.1, the step is (0, 0, 0.1).
            x = dt * v * Mathf.Sin((yaw + w * 0.5f * dt) * Mathf.Deg2Rad);
            y = dt * v * Mathf.Cos((yaw + w * 0.5f * dt) * Mathf.Deg2Rad);

            AddPosition(new Vector3(x, 0, y));
            AddRotation(Quaternion.Euler(0, w * dt, 0));
        }

        public void UpdateOdometry(Vector3 linear, Vector3 angular, float dt)
        {
            Quaternion delta = Quaternion.Euler(angular);

            Quaternion direction = orientation * (delta.Pow(0.5f * dt));

            AddPosition(direction * (linear * dt));
            AddRotation(delta.Pow(dt));
        }
    }
}
