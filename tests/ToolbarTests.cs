/*
 * Runs toolbar and menu buttons against a robot driving at a set speed and checks the effect of
 * each. Pause freezes its position, play moves it, fast forward roughly doubles the distance over
 * ten frames, the console shows a logged line and the terminal menu runs the configured program.
 * The pause state is restored through SimulationPause.ResetToRunning, and the terminal setting
 * through Settings and PlayerPrefs, in finally blocks because both are shared with later tests.
 */
using System.IO;
using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using EyeSim.Robots.Commands;
using EyeSim.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Undo and redo are clicked in EditingTests, reset camera and follow robot in CameraTests.
    public class ToolbarTests
    {
        [Fact]
        public void PausePlayFastForwardConsoleAndTerminal()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));
            Scene.StepUntil(() => Robot.SelectedRobot != null);
            Robot robot = Robot.SelectedRobot;
            // A speed of 0.2 with 0 turning gives a straight drive, so the distance alone measures
            // the pace.
            robot.AddCommand(new VWSetSpeedCommand(robot.GetComponent<IVWDrive>(), 0.2f, 0f));
            Player.Step(2, Scene.Frame);

            // Paused, the robot holds still; played, it drives on; fast forward doubles its pace.
            try
            {
                Ui.Click("Toolbar/Pause");
                Vector3 held = robot.transform.position;
                Player.Step(10, Scene.Frame);
                Assert.Equal(held, robot.transform.position);
                Assert.False(Ui.Find("Toolbar/Pause").GetComponent<Button>().interactable);

                Ui.Click("Toolbar/Play");
                Player.Step(10, Scene.Frame);
                float normal = Vector3.Distance(held, robot.transform.position);
                Assert.InRange(normal, 0.03f, 0.05f);

                Ui.Click("Toolbar/Fast forward");
                held = robot.transform.position;
                Player.Step(10, Scene.Frame);
                // The bounds allow 5% either side of twice the normal distance; for a normal
                // distance of 0.04 that is 0.076 to 0.084.
                Assert.InRange(Vector3.Distance(held, robot.transform.position), 1.9f * normal, 2.1f * normal);
                // A second click turns fast forward off, back to time scale 1.
                Ui.Click("Toolbar/Fast forward");
                Assert.Equal(1f, Time.timeScale);
            }
            finally
            {
                SimulationPause.ResetToRunning();
            }

            Ui.Click("Toolbar/Console");
            EyeSim.Logging.Logger.Info("console line");
            Player.Step(1, Scene.Frame);
            Transform console = Ui.Find("Windows/ConsoleWindow");
            Assert.True(console.gameObject.activeSelf);
            Assert.Contains("console line", console.Find("Output").GetComponent<TMP_Text>().text);
            Ui.Click("Toolbar/Console");
            Assert.False(console.gameObject.activeSelf);

            // Open terminal runs the terminal the settings name.
            string folder = Directory.CreateTempSubdirectory().FullName;
            string terminal = Path.Combine(folder, "terminal.sh");
            File.WriteAllText(terminal, $"#!/bin/sh\ntouch '{folder}/opened'\n");
            // Gives the owner read, write and execute rights and everyone else none, so the script
            // can be run directly.
            File.SetUnixFileMode(terminal, (UnixFileMode)0b111_000_000);
            string before = Settings.TerminalPath;
            // Records whether the key existed, which decides whether finally deletes it or leaves
            // the restored value.
            bool stored = PlayerPrefs.HasKey("terminal/c/loc");
            Settings.TerminalPath = terminal;
            Settings.Save();
            try
            {
                Ui.Click("MenuBar/Tools");
                Ui.Click("MenuBar/Tools/Dropdown/Open Terminal");
                // The script only touches a marker file, so the file's existence shows the
                // terminal was launched.
                Scene.StepUntil(() => File.Exists(Path.Combine(folder, "opened")));
            }
            finally
            {
                Settings.TerminalPath = before;
                Settings.Save();
                if (!stored) PlayerPrefs.DeleteKey("terminal/c/loc");
            }
        }
    }
}
