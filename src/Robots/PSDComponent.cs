using System;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// A distance sensor: a ray along its forward axis to the nearest thing in front, up to
    /// maxRange metres. The robot's own colliders, trigger volumes and what is drawn on the
    /// visualise layer are not seen. Its "Visualization" child, when enabled, draws the beam.
    /// </summary>
    public class PSDComponent : RobotComponent
    {
        // Metres; what lies further reads as maxRange.
        public float maxRange = 10f;

        [SerializeField] private string sensorName;

        /// <summary>
        /// Raised each frame the measured distance changes, with the new distance in metres.
        /// </summary>
        public event Action<float> newDistance;

        private Transform robotRoot;
        private float lastDistance = -1f;
        private bool visualize;

        public string Name
        {
            get => sensorName;
            set => sensorName = value;
        }

        /// <summary>
        /// Distance in metres to the nearest thing in front of the sensor, measured now.
        /// </summary>
        public float ForwardDistance => Measure(transform.position, transform.forward, maxRange, robotRoot);

        private void Awake()
        {
            Robot robot = GetComponentInParent<Robot>(true);
            robotRoot = robot != null ? robot.transform : transform.root;
        }

        private void Update()
        {
            float distance = ForwardDistance;
            if (distance != lastDistance)
            {
                lastDistance = distance;
                newDistance?.Invoke(distance);
            }

            if (visualize)
                DrawBeam(distance);
        }

        public void EnableVisualize()
        {
            visualize = true;
            Transform visualization = transform.Find("Visualization");
            if (visualization != null)
            {
                VisualiseLayer.Apply(visualization.gameObject);
                visualization.gameObject.SetActive(true);
                DrawBeam(ForwardDistance);
            }
        }

        public void DisableVisualize()
        {
            visualize = false;
            Transform visualization = transform.Find("Visualization");
            if (visualization != null)
                visualization.gameObject.SetActive(false);
        }

        // The beam runs from the sensor to what it sees, in the sensor's own frame.
        private void DrawBeam(float distance)
        {
            Transform visualization = transform.Find("Visualization");
            LineRenderer line = visualization != null ? visualization.GetComponentInChildren<LineRenderer>(true) : null;
            if (line == null) return;

            line.useWorldSpace = false;
            line.positionCount = 2;
            line.SetPosition(0, Vector3.zero);
            line.SetPosition(1, Vector3.forward * distance);
        }

        /// <summary>
        /// Casts a ray and returns the distance in metres to the nearest collider that is not part
        /// of the robot under own, or range when there is none.
        /// </summary>
        public static float Measure(Vector3 origin, Vector3 direction, float range, Transform own)
        {
            float nearest = range;
            int mask = Physics.DefaultRaycastLayers & VisualiseLayer.RobotCameraMask;
            foreach (RaycastHit hit in Physics.RaycastAll(origin, direction, range, mask, QueryTriggerInteraction.Ignore))
            {
                if (hit.distance < nearest && !hit.transform.IsChildOf(own))
                    nearest = hit.distance;
            }
            return nearest;
        }
    }
}
