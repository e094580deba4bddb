using EyeSim.Networking;

namespace EyeSim.Robots
{
    /// <summary>
    /// A robot on two driven wheels (VWDifferentialDriveController). The new-client hook is empty;
    /// the robot keeps no per-client state.
    /// </summary>
    public class DifferentialDriveRobot : Robot, IControllable
    {
        public void OnNewClient()
        {
        }
    }
}
