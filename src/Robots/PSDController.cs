using System.Collections.Generic;
using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// The robot's distance sensors, each known by the number its robot file line gives it, which
    /// is the number programs ask for.
    /// </summary>
    public class PSDController : MonoBehaviour, IProximity
    {
        // Parallel lists: sensors[i] has the number ids[i].
        [SerializeField] private List<PSDComponent> sensors = new List<PSDComponent>();
        [SerializeField] private List<int> ids = new List<int>();

        public IEnumerable<PSDComponent> Sensors => sensors;

        public void AddSensor(PSDComponent psd, int group)
        {
            sensors.Add(psd);
            ids.Add(group);
        }

        /// <summary>
        /// Distance in metres from the first sensor with this number; 0 when there is none.
        /// </summary>
        public float GetDistance(int id)
        {
            int index = ids.IndexOf(id);
            return index >= 0 ? sensors[index].ForwardDistance : 0f;
        }
    }
}
