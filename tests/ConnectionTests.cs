using EyeSim;
using EyeSim.Robots;
using StandIn;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ProgramControlsTheSelectedRobotWaitsWhilePausedAndReleasesItOnDisconnect()
        {
            var robots = LoadSim("two.sim");
            Robot robot = robots[1];
            var program = ConnectTo(robot);       // handshake and ready

            SimulationPause.Pause();
            try
            {
                program.Send('x', Short(100), Short(0));   // VWSetSpeed
                Player.Step(20, Scene.Frame);
                Assert.Empty(robot.ExecutedCommands);
            }
            finally { SimulationPause.Resume(); }
            Scene.StepUntil(() => robot.ExecutedCommands.Count == 1);
            Assert.Empty(robots[0].ExecutedCommands);

            program.Send('U', Sized("Hi"));               // LCDPrintf opens the robot's LCD
            Scene.StepUntil(() => robot.LCD != null);
            program.Dispose();
            Scene.StepUntil(() => robot.LCD == null);     // released: its window goes
            using var next = Connect();                   // a new program takes the robot over
            Assert.Equal(100, ReadInt(next.Call('X'), 0));   // and finds its motion kept
        }
    }
}
