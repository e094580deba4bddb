using System.IO;
using System.Threading;
using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;
using Convert = EyeSim.Utils.Convert;

namespace Tests
{
    // Opening a simulation: the Open menu, Reset environment and the programs a .sim names.
    public class SimFileTests
    {
        const string Menu = "MenuBar/File/Dropdown/";

        [Fact]
        public void OpenMenuPlacesAndSetsUpWhatTheSimSaysAndResetLoadsItAgain()
        {
            Scene.Start();
            Ui.Click("Windows/ErrorWindow/Close");
            try
            {
                Dialog.Answer(TestSetup.DataFile("Sim/placements.sim"), () => Ui.Click(Menu + "Open Simulation..."));
                Player.Step(1, Scene.Frame);

                Assert.False(Ui.Find("Windows/ErrorWindow").gameObject.activeSelf);
                var robots = ObjectManager.Instance.GetAllRobots();
                Assert.Equal(2, robots.Count);
                AssertPlaced(robots[0], 180, 900, 90);      // at the maze's label a, the cell's centre
                AssertPlaced(robots[1], 900, 900, 180);     // the .robi line
                AssertPlaced(ObjectManager.Instance.GetInanimateObjectById(1), 900, 180, 45);
                Assert.All(robots, robot =>
                {
                    Assert.True(robot.GetComponentInChildren<PSDComponent>().transform.Find("Visualization").gameObject.activeSelf);
                    Assert.True(robot.GetComponentInChildren<TrailRenderer>(true).enabled);
                });
                Assert.Equal((2f, 2f, 0.5f), (RevoluteComponent.SpeedScale, UR5Drive.RevoluteSpeedScale, PrismaticComponent.SpeedScale));

                // Reset environment loads the open sim again, so a moved robot is back in its place;
                // the robot it replaces takes its own copies of its materials with it.
                Robot replaced = robots[0];
                Material paint = replaced.GetComponentInChildren<MeshRenderer>().sharedMaterial;
                robots[0].transform.position = new Vector3(1.5f, 0f, 1.5f);
                Ui.Click(Menu + "Reset Environment");
                Player.Step(1, Scene.Frame);
                AssertPlaced(ObjectManager.Instance.GetAllRobots()[0], 180, 900, 90);
                Player.Step(1, Scene.Frame);   // what a destroyed object destroys goes a frame later
                Assert.True(replaced == null && paint == null);

                // With no sim open, it loads the default sim: the default world's four walls, no robots.
                ImportWrapper.ForgetCurrentSim();
                Ui.Click(Menu + "Reset Environment");
                Player.Step(1, Scene.Frame);
                Assert.Equal(0, ObjectManager.Instance.RobotCount);
                Assert.Equal(4, WorldManager.Instance.Environment.walls.Count);
            }
            finally
            {
                RevoluteComponent.SpeedScale = UR5Drive.RevoluteSpeedScale = PrismaticComponent.SpeedScale = 1f;
            }
        }

        [Fact]
        public void ProgramsTheSimNamesAreLaunchedAndOneThatFailsIsReported()
        {
            Scene.Start();
            Settings.PythonPath = "python3";                 // the interpreter that runs .py programs
            Settings.Save();
            Ui.Click("Windows/ErrorWindow/Close");
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/launch.sim"));
            Robot first = ObjectManager.Instance.GetAllRobots()[0];
            GameObject errorWindow = Ui.Find("Windows/ErrorWindow").gameObject;
            try
            {
                // Frames at about the wall clock's pace: the launcher gives a program ten seconds to connect.
                for (int i = 0; i < 1000 && !errorWindow.activeSelf; i++)
                {
                    Player.Step(1, Scene.Frame);
                    Thread.Sleep(20);
                }

                string message = errorWindow.transform.Find("Message").GetComponent<TMP_Text>().text;
                Assert.Contains("fails.py", message);
                Assert.DoesNotContain("connect.py", message);
                Assert.Contains(first.ExecutedCommands, command => command.Name == "SIMGetRobotCount");
            }
            finally
            {
                Ui.Click("Windows/ErrorWindow/Close");
            }
        }

        [Fact]
        public void ResetAfterTheRobotAndObjectFilesChangedPlacesTheChangedOnes()
        {
            Scene.Start();
            string folder = Directory.CreateTempSubdirectory().FullName, model = TestSetup.DataFile("Sim/cube.obj");
            string robot = Path.Combine(folder, "bot.robi"), box = Path.Combine(folder, "box.esObj"), sim = Path.Combine(folder, "a.sim");
            File.WriteAllText(robot, $"name Bot\ndrive DIFFERENTIAL_DRIVE\nmodel {model}\nmass 1\naxis 0 0\nwheel 60 600 300 60\n");
            File.WriteAllText(box, $"name Box\nmodel {model}\nmass 1\n");
            File.WriteAllText(sim, "robot bot.robi\nobject box.esObj\nBot 500 500 0\nBox 900 900 0\n");
            ImportWrapper.ImportSim(sim);

            // Reset loads the files again: the robot and object placed are the changed ones, not the first loads.
            File.AppendAllText(robot, "psd 1 PSD_FRONT 0 50 50 0 0 0\n");
            File.WriteAllText(box, $"name Box\nmodel {model}\nmass 5\n");
            Ui.Click(Menu + "Reset Environment");
            Player.Step(1, Scene.Frame);
            Assert.Single(Robot.SelectedRobot.GetComponentsInChildren<PSDComponent>(true));
            Assert.Equal(5f, Object.FindObjectsByType<InanimateObject>(FindObjectsSortMode.None)[0].GetComponent<Rigidbody>().mass);
        }

        static void AssertPlaced(PlaceableObject placed, float x, float y, float yaw)
        {
            Assert.Equal(x, placed.pose.position.x, 1f);
            Assert.Equal(y, placed.pose.position.y, 1f);
            Assert.Equal(yaw, Mathf.Repeat(Convert.UnityToEyeSimAngle(placed.transform.eulerAngles.y), 360f), 1f);
        }
    }
}
