using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Archimedes' lift on a body in water: its volume is split over a grid of slicesPerAxis³
    /// points across its colliders' bounds, and each point below the water surface is pushed up
    /// by the weight of the water its share displaces, at that point, so a body that is partly
    /// out of the water gets less lift. The scene holds no water body, so the surface lies at the
    /// floor's height, y = 0.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Buoyancy : MonoBehaviour
    {
        private const float WaterDensity = 1000f;
        private const float WaterLevel = 0f;

        // Displaced volume in m³ when fully submerged.
        public float volume;
        public int slicesPerAxis = 2;

        private Rigidbody body;

        private void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        private void FixedUpdate()
        {
            if (body.isKinematic) return;

            Bounds bounds = new Bounds(transform.position, Vector3.zero);
            bool first = true;
            foreach (Collider col in GetComponentsInChildren<Collider>())
            {
                if (col.isTrigger) continue;
                if (first) bounds = col.bounds;
                else bounds.Encapsulate(col.bounds);
                first = false;
            }

            int points = slicesPerAxis * slicesPerAxis * slicesPerAxis;
            Vector3 lift = -Physics.gravity * (WaterDensity * volume / points);
            for (int x = 0; x < slicesPerAxis; x++)
            for (int y = 0; y < slicesPerAxis; y++)
            for (int z = 0; z < slicesPerAxis; z++)
            {
                // The centre of each grid cell.
                Vector3 fraction = new Vector3(x + 0.5f, y + 0.5f, z + 0.5f) / slicesPerAxis;
                Vector3 point = bounds.min + Vector3.Scale(bounds.size, fraction);
                if (point.y < WaterLevel)
                    body.AddForceAtPosition(lift, point);
            }
        }
    }
}
