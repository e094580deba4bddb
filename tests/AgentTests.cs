/*
 * Checks that three agent components drive the robot loaded from camera.sim by the arrow keys, and
 * that S4TrackAgent counts a further episode when it hits a wall. Each test adds the agent to the
 * robot's GameObject, steps frames with Player.Step while InputSimulation holds keys, measures the
 * robot's transform, and destroys the agent in a finally block. The wall test sets the agent's
 * private fields and calls its private OnCollisionEnter by reflection, passing a Collision it
 * builds itself.
 */
using System;
using System.Linq;
using System.Reflection;
using EyeSim.ML;
using EyeSim.Robots;
using EyeSim.World;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class AgentTests
    {
        /// <summary>
        /// Holds the key for the given frames, then runs one more frame with it released, so the
        /// key is up again before the caller checks the robot.
        /// </summary>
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
                // With no key held, ten frames must leave the robot exactly where it was.
                Assert.Equal(start, robot.transform.position);

                HoldFor(Key.UpArrow, 50);
                Vector3 moved = robot.transform.position - start;
                // The dot product is the distance along the heading, expected between 0.1 and 0.31
                // over 50 frames; the cross product's length is the sideways part, which must stay
                // under 0.001 for a straight drive.
                Assert.InRange(Vector3.Dot(moved, robot.transform.forward), 0.1f, 0.31f);
                Assert.InRange(Vector3.Cross(moved, robot.transform.forward).magnitude, 0f, 0.001f);

                float heading = robot.transform.eulerAngles.y;
                HoldFor(Key.RightArrow, 50);
                // DeltaAngle gives the signed shortest change of yaw; with y up, a positive change
                // is a turn to the right.
                Assert.InRange(Mathf.DeltaAngle(heading, robot.transform.eulerAngles.y), 30f, 61f);   // clockwise
            }
            finally
            {
                // Runs even when an assertion fails, so the agent never stays on the robot.
                UnityEngine.Object.Destroy(agent);
            }
        }

        // The stand-in raises no collisions, so the test tells the agent of the wall it drives into, as the engine would.
        [Fact]
        public void S4TrackAgentEndsItsEpisodeOnAWall()
        {
            const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
            Robot robot = ProgramClient.LoadSim("camera.sim")[0];
            robot.transform.position = new Vector3(robot.transform.position.x, robot.transform.position.y, 1.8f);
            S4TrackAgent agent = robot.gameObject.AddComponent<S4TrackAgent>();
            try
            {
                typeof(S4TrackAgent).GetField("ignoreLineDuringTesting", Private).SetValue(agent, true);
                FieldInfo episodes = typeof(S4TrackAgent).GetField("episodeCount", Private);
                Collider body = robot.GetComponent<Collider>();
                Collider wall = UnityEngine.Object.FindObjectsByType<Wall>(FindObjectsSortMode.None)
                    .Select(w => w.GetComponent<Collider>()).OrderBy(c => c.bounds.center.z).Last();   // ahead, at y = 2000
                InputSimulation.Hold(Key.UpArrow);
                // Drives forward until the robot's collider reaches the near face of that wall
                // along z.
                Scene.StepUntil(() => body.bounds.max.z >= wall.bounds.min.z);
                InputSimulation.Release(Key.UpArrow);
                // Reaching the wall leaves the count at 1 until the collision is delivered.
                Assert.Equal(1, episodes.GetValue(agent));

                // A Collision whose collider is set to the wall by reflection is handed to the
                // private OnCollisionEnter; the episode count must then rise to 2.
                Collision collision = new Collision();
                typeof(Collision).GetProperty("collider").SetValue(collision, wall);
                typeof(S4TrackAgent).GetMethod("OnCollisionEnter", Private).Invoke(agent, new object[] { collision });
                Assert.Equal(2, episodes.GetValue(agent));
            }
            finally
            {
                UnityEngine.Object.Destroy(agent);
            }
        }
    }
}
