using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Base for the parts a robot is built from (sensors, wheels, odometry).
    /// </summary>
    public abstract class RobotComponent : MonoBehaviour
    {
    }
}
