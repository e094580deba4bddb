using EyeSim.Networking;

namespace EyeSim.Robots
{
    /// <summary>
    /// A car-like robot with steered front wheels (AckermannDriveController). The new-client hook
    /// is empty; the robot keeps no per-client state.
    /// </summary>
    public class AckermannRobot : Robot, IControllable
    {
        public void OnNewClient()
        {
        }
    }
}
