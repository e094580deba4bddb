using System;
using EyeSim.ML;
using EyeSim.Robots;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class AgentTests
    {
        static void HoldFor(Key key, int frames)
        {
            InputSimulation.Hold(key);
            Player.Step(frames, Scene.Frame);
            InputSimulation.Release(key);
            Player.Step(1, Scene.Frame);
        }

        // No trainer is connected, so each agent drives from its heuristic: the arrow keys.
        [Theory]
        [InlineData(typeof(S4TrackAgent))]
        [InlineData(typeof(S4AgentControllerDebug))]
        [InlineData(typeof(S4DirectDriveTest))]
        public void ArrowKeysDriveTheRobotThatCarriesTheAgent(Type agentType)
        {
            Robot robot = ProgramClient.LoadSim("camera.sim")[0];   // DiffBot: differential, with a camera
            Component agent = robot.gameObject.AddComponent(agentType);
            try
            {
                Vector3 start = robot.transform.position;
                Player.Step(10, Scene.Frame);
                Assert.Equal(start, robot.transform.position);

                HoldFor(Key.UpArrow, 50);
                Vector3 moved = robot.transform.position - start;
                Assert.InRange(Vector3.Dot(moved, robot.transform.forward), 0.1f, 0.31f);
                Assert.InRange(Vector3.Cross(moved, robot.transform.forward).magnitude, 0f, 0.001f);

                float heading = robot.transform.eulerAngles.y;
                HoldFor(Key.RightArrow, 50);
                Assert.InRange(Mathf.DeltaAngle(heading, robot.transform.eulerAngles.y), 30f, 61f);   // clockwise
            }
            finally
            {
                UnityEngine.Object.Destroy(agent);
            }
        }
    }
}
