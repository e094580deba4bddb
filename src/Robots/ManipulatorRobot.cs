/*
 * Controllable robot type whose new-client hook does nothing.
 */
using EyeSim.Networking;
using EyeSim.Utils;
using UnityEngine;

namespace EyeSim.Robots
{
    public class ManipulatorRobot : Robot, IControllable
    {
        public void OnNewClient()
        {
        }
    }
}
