using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// The servo a camera is mounted on, with the range of angles it may turn through (degrees
    /// about its mount).
    /// </summary>
    public class ServoComponent : RobotComponent
    {
        [SerializeField] private float minAngle;
        [SerializeField] private float maxAngle;

        public void SetRange(float min, float max)
        {
            minAngle = min;
            maxAngle = max;
        }
    }
}
