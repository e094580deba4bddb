using UnityEngine;

namespace EyeSim.Robots
{
    /// <summary>
    /// Base for the components that move a robot's body.
    /// </summary>
    public abstract class DriveController : MonoBehaviour
    {
        /// <summary>
        /// Stops all motion: commanded speeds, running moves and the body's velocities.
        /// </summary>
        public abstract void HandleDelete();
    }
}
