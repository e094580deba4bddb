using EyeSim.Networking;

namespace EyeSim.Robots
{
    /// <summary>
    /// An underwater robot moved by thrusters (SubmarineDriveController), which programs drive as
    /// motors. The new-client hook is empty; the robot keeps no per-client state.
    /// </summary>
    public class SubmarineRobot : Robot, IControllable
    {
        public void OnNewClient()
        {
        }
    }
}
