/*
 * Checks two startup cases around the program port. A program that connects while no robot is
 * selected gets a refusal message. A second copy of the app started while this test's server holds
 * the ports reports that its listener could not start and keeps running.
 */
using System;
using System.Diagnostics;
using System.IO;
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
            // The refusal text ends in a NUL byte, so the expected string includes it.
            Assert.Equal("No robot in scene\0", System.Text.Encoding.ASCII.GetString(data));
        }

        [Fact]
        public void ASecondStartWhileThisOneHoldsThePortsKeepsRunning()
        {
            Scene.Start();                           // this run's server holds both ports
            var output = new DirectoryInfo(AppContext.BaseDirectory);   // tests/bin/<configuration>/<framework>
            // Three levels up from the output folder is the tests folder, and the example host is
            // built into the same relative output path beside it.
            string tests = output.Parent.Parent.Parent.FullName;
            string host = Path.Combine(tests, "..", "example", Path.GetRelativePath(tests, output.FullName), "Example.dll");
            using var second = Process.Start(new ProcessStartInfo("dotnet", $"\"{host}\"") { RedirectStandardError = true });
            try
            {
                string line;
                // Reads standard error until the listener failure line or the end of the stream; a
                // null line means the stream ended without that message.
                while ((line = second.StandardError.ReadLine()) != null && !line.Contains("Unable to start CLI listener")) { }
                Assert.NotNull(line);
                // Kill(true) ends the whole process tree, so no second copy outlives the test.
                Assert.False(second.WaitForExit(2000));   // its server thread goes on without the ports
            }
            finally { second.Kill(true); }
        }
    }
}
