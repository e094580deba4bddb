using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// A scanning distance sensor: rays spread evenly over the angular range, centred on its
    /// forward axis and running clockwise seen from above (left to right), in a plane tilted
    /// forward-down about its right axis by the tilt angle. Readings are in millimetres; a ray
    /// that hits nothing reads 9999, as an empty scan does. Its own robot is not seen.
    /// </summary>
    public class LidarController : RobotComponent
    {
        private const float MaxRange = 9.999f;

        // Degrees, number of rays, degrees.
        [SerializeField] private int angularRange = 360;
        [SerializeField] private int points = 360;
        [SerializeField] private int tilt;

        private Transform robotRoot;
        private LineRenderer visualization;

        private void Awake()
        {
            Robot robot = GetComponentInParent<Robot>(true);
            robotRoot = robot != null ? robot.transform : transform.root;
        }

        public void ConfigureLidar(int angRange, int numPoints, int tiltAngle)
        {
            angularRange = angRange;
            points = numPoints;
            tilt = tiltAngle;
        }

        public int[] LidarScan()
        {
            int[] scan = new int[points];
            for (int i = 0; i < points; i++)
            {
                float distance = PSDComponent.Measure(transform.position, RayDirection(i), MaxRange, robotRoot);
                scan[i] = Mathf.RoundToInt(distance * 1000f);
            }
            return scan;
        }

        // Ray i of the scan; the middle ray points forward.
        private Vector3 RayDirection(int i)
        {
            float angle = -angularRange * 0.5f + i * (float)angularRange / points;
            return transform.rotation * Quaternion.AngleAxis(tilt, Vector3.right) * Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;
        }

        /// <summary>
        /// Draws the scan's outline each frame in a "Visualization" child on the visualise layer.
        /// </summary>
        public void EnableVisualize()
        {
            if (visualization == null)
            {
                var visualizationObject = new GameObject("Visualization");
                visualizationObject.transform.SetParent(transform, false);
                visualization = visualizationObject.AddComponent<LineRenderer>();
                visualization.useWorldSpace = true;
                visualization.startWidth = 0.005f;
                visualization.endWidth = 0.005f;
                VisualiseLayer.Apply(visualizationObject);
            }
            visualization.gameObject.SetActive(true);
        }

        private void Update()
        {
            if (visualization == null || !visualization.gameObject.activeSelf) return;

            int[] scan = LidarScan();
            visualization.loop = angularRange >= 360;
            visualization.positionCount = scan.Length;
            for (int i = 0; i < scan.Length; i++)
                visualization.SetPosition(i, transform.position + RayDirection(i) * (scan[i] / 1000f));
        }
    }
}
