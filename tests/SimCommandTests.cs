using System.Linq;
using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using StandIn;
using UnityEngine;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    // The SIM commands: a program reads and sets the poses of the scene's robots and objects.
    public class SimCommandTests
    {
        [Fact]
        public void ProgramCountsAndGetsAndSetsThePosesOfRobotsAndObjects()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));   // TestBot at 540 540, Crate at 900 180
            Player.Step(1, Scene.Frame);                                   // the scene it replaced is gone
            Robot bot = Robot.SelectedRobot;
            InanimateObject crate = Object.FindObjectsByType<InanimateObject>(FindObjectsSortMode.None)[0];
            using var program = Connect();

            Assert.Equal(1, ReadInt(program.Call('5'), 0));                // SIMGetRobotCount
            Assert.Equal(1, ReadInt(program.Call('6'), 0));                // SIMGetObjectCount
            AssertPose(program.Call('1', Int(bot.id)), 540, 540, 0);       // SIMGetRobot
            AssertPose(program.Call('3', Int(crate.id)), 900, 180, 0);     // SIMGetObject

            program.Send('2', Int(bot.id), Pose(300, 200, 90));            // SIMSetRobot
            program.Send('4', Int(crate.id), Pose(1000, 700, 45));         // SIMSetObject
            AssertPose(program.Call('1', Int(bot.id)), 300, 200, 90);
            AssertPose(program.Call('3', Int(crate.id)), 1000, 700, 45);
            Assert.Equal((300, 0, 200), Millimetres(bot.transform.position));     // the scene's x, up and z
            Assert.Equal((1000, 0, 700), Millimetres(crate.transform.position));

            program.Send('1', Int(99));                                    // no robot has that id
            Assert.Equal(15, program.Receive().type);
        }

        // x y z in mm, then the rotations about x, y and z in degrees: yaw about z.
        static byte[] Pose(float x, float y, float yaw) =>
            new[] { Float(x), Float(y), Float(0), Float(0), Float(0), Float(yaw) }.SelectMany(bytes => bytes).ToArray();

        static void AssertPose(byte[] data, float x, float y, float yaw)
        {
            Assert.Equal(x, ReadFloat(data, 0), 0.5f);
            Assert.Equal(y, ReadFloat(data, 4), 0.5f);
            Assert.Equal(yaw, Mathf.Repeat(ReadFloat(data, 20), 360f), 0.5f);
        }

        static (int, int, int) Millimetres(Vector3 p) =>
            (Mathf.RoundToInt(p.x * 1000f), Mathf.RoundToInt(p.y * 1000f), Mathf.RoundToInt(p.z * 1000f));
    }
}
