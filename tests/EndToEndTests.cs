/*
 * Runs the whole path from loading a sim file through StartSim to a connected program that drives
 * the selected robot and draws on its LCD.
 */
using EyeSim;
using EyeSim.Robots;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class EndToEndTests
    {
        [Fact]
        public void ProgramDrivesTheRobotOfASimLoadedThroughStartSim()
        {
            Scene.Start();
            Robot before = Robot.SelectedRobot;
            StartSim(TestSetup.DataFile("Sim/test.sim"));
            // The wait requires a selected robot other than the one before loading, so a robot
            // left selected earlier is not taken for the new one.
            Scene.StepUntil(() => ObjectManager.Instance.RobotCount == 1 && Robot.SelectedRobot != null && Robot.SelectedRobot != before);

            using var program = Connect();           // handshake, ready

            program.Send('x', Short(200), Short(0)); // VWSetSpeed 200 mm/s straight on
            Scene.StepUntil(() => Robot.SelectedRobot.ExecutedCommands.Count > 0);
            Player.Step(50, Scene.Frame);            // one second
            byte[] position = program.Call('q');     // VWGetPosition
            // Worked: 200 mm/s over the 50 frames of one second gives y near 200 mm, with 10 mm
            // allowed either way.
            Assert.InRange(ReadShort(position, 2), 190, 210);

            program.Send('U', Sized("Hi"));          // LCDPrintf
            Scene.StepUntil(() => Robot.SelectedRobot.LCD != null);
            // One more frame lets the LCD texture be uploaded before its pixels are read; any
            // pixel that is not black shows the text was drawn.
            Player.Step(1, Scene.Frame);
            var screen = (Texture2D)Robot.SelectedRobot.LCD.GetComponent<RawImage>().texture;
            Assert.Contains(screen.GetPixels32(), p => p.r + p.g + p.b > 0);
        }
    }
}
