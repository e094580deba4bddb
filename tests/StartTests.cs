using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using Xunit;

namespace Tests
{
    // The program's start: its scene and the program port.
    public class StartTests
    {
        [Fact]
        public void ProgramConnectingWhileNoRobotIsSelectedIsRejected()
        {
            Scene.Start();
            Assert.True(ImportWrapper.TryGetDefaultSimPath(out string defaultSim));
            ImportWrapper.ImportSim(defaultSim);     // a world with no robot in it
            Assert.Null(Robot.SelectedRobot);

            using var program = ProgramClient.Open();
            var (type, data) = program.Receive();
            Assert.Equal(4, type);
            Assert.Equal("No robot in scene\0", System.Text.Encoding.ASCII.GetString(data));
        }
    }
}
