/*
 * Follows one robot of camera.sim through selection. A single click selects and highlights it with
 * its LCD and a notification, and a double click opens its inspector, which shows PSD values, the
 * camera image, the visualise and trail toggles, and a list of executed commands. A click on empty
 * screen drops the highlight but keeps the robot as the one a program connects to. Two robots of
 * two.sim then show that each inspector closes on its own and reopens on a double click.
 */
using System.Linq;
using EyeSim;
using EyeSim.Import;
using EyeSim.Logging;
using EyeSim.Robots;
using EyeSim.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class SelectionTests
    {
        /// <summary>
        /// clickCount 1 selects and 2 opens the inspector.
        /// </summary>
        static PointerEventData Click(int count) => new PointerEventData(EventSystem.current) { clickCount = count };

        [Fact]
        public void ClickSelectsDoubleClickInspectsClickElsewhereClears()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/camera.sim"));
            // Frames run until the load has placed the robot.
            Scene.StepUntil(() => ObjectManager.Instance.RobotCount == 1);
            Robot robot = ObjectManager.Instance.GetAllRobots().Single();
            // The load selects what it places: start from no selection.
            Robot.SelectedRobot = null;
            RobotOutline.ClearAll();
            // The robot gets an LCD so that the highlight can be checked against it.
            robot.LCD = LCDCanvasTest.SpawnForRobot(robot);   // as a program's first LCD command does

            robot.OnPointerClick(Click(1));
            Player.Step(1, Scene.Frame);
            Assert.Same(robot, Robot.SelectedRobot);
            Assert.True(robot.IsHighlighted);
            Assert.Same(robot.LCD, LCDCanvasTest.HighlightedWindow);
            TMP_Text toast = Notifier.Instance.transform.Find("Notification/Text").GetComponent<TMP_Text>();
            Assert.Equal($"Selected Robot DiffBot, ID={robot.id}", toast.text);

            robot.OnPointerClick(Click(2));
            Player.Step(1, Scene.Frame);
            RobotInspectorWindow window = RobotInspectorWindow.robotInspectorWindows[robot];
            Assert.True(window.gameObject.activeInHierarchy);
            Assert.Equal($"DiffBot, ID={robot.id}", window.transform.Find("TitleBar/Title").GetComponent<TMP_Text>().text);
            PSDValueDisplay psdRow = window.GetComponentInChildren<PSDValueDisplay>();
            Assert.Equal("PSD_FRONT", psdRow.transform.Find("Label").GetComponent<TMP_Text>().text);
            // The value is in metres: moving the robot one unit forward, along Unity's +z, gives
            // 1.440 − 1 = 0.440, so Unity's z is the sim's y.
            Assert.Equal("1.440", psdRow.transform.Find("Value").GetComponent<TMP_Text>().text);   // to the wall at y = 2000
            robot.transform.position += Vector3.forward;
            Player.Step(1, Scene.Frame);
            Assert.Equal("0.440", psdRow.transform.Find("Value").GetComponent<TMP_Text>().text);

            // The camera image, the visualise and trail toggles, and each command the robot executes.
            Texture image = window.GetComponentInChildren<CameraContent>().GetComponentInChildren<RawImage>().texture;
            Assert.NotNull(image);
            // It must be the same texture object that the camera controller returns.
            Assert.Same(robot.GetComponent<EyeSim.Robots.CameraController>().GetCameraImage(0), image);
            Toggle[] toggles = window.GetComponentsInChildren<Toggle>();
            PSDComponent psd = robot.GetComponentInChildren<PSDComponent>();
            // Toggles are found by GameObject name, and Single throws if a name is missing or
            // repeated.
            toggles.Single(t => t.name == "Visualise").isOn = true;
            Assert.True(psd.transform.Find("Visualization").gameObject.activeSelf);
            toggles.Single(t => t.name == "Visualise").isOn = false;
            Assert.False(psd.transform.Find("Visualization").gameObject.activeSelf);
            toggles.Single(t => t.name == "Trail").isOn = true;
            Assert.True(robot.TraceEnabled);
            toggles.Single(t => t.name == "Trail").isOn = false;
            Assert.False(robot.TraceEnabled);

            // A click elsewhere clears the highlight; the robot stays the one programs connect to.
            InputSimulation.Click(new Vector2(100, 100));
            Player.Step(1, Scene.Frame);
            Assert.False(robot.IsHighlighted);
            Assert.Null(LCDCanvasTest.HighlightedWindow);

            // Connect, not ConnectTo, so the connection goes to whichever robot is still selected.
            using (ProgramClient program = ProgramClient.Connect())   // to the robot the click selected
            {
                program.Send('x', ProgramClient.Short(100), ProgramClient.Short(0));   // VWSetSpeed
                // true includes inactive rows, because the Commands tab is not shown yet.
                Scene.StepUntil(() => window.GetComponentInChildren<CommandValueDisplay>(true) != null);
            }
            // Opening the tab makes the rows active, and the lookup below without true finds only
            // active ones.
            window.transform.Find("Tabs/Commands").GetComponent<Button>().onClick.Invoke();
            // The last row is the newest command.
            CommandValueDisplay row = window.GetComponentsInChildren<CommandValueDisplay>().Last();
            Assert.Equal("VWSetSpeed", row.transform.Find("Name").GetComponent<TMP_Text>().text);

            // Each inspector's close button closes its own window; a double click opens it again.
            Robot[] two = ProgramClient.LoadSim("two.sim").ToArray();
            foreach (Robot each in two) each.OnPointerClick(Click(2));
            Player.Step(1, Scene.Frame);
            RobotInspectorWindow first = RobotInspectorWindow.robotInspectorWindows[two[0]];
            first.transform.Find("TitleBar/Close").GetComponent<Button>().onClick.Invoke();
            Assert.False(first.gameObject.activeSelf);
            Assert.True(RobotInspectorWindow.robotInspectorWindows[two[1]].gameObject.activeSelf);
            two[0].OnPointerClick(Click(2));
            Player.Step(1, Scene.Frame);
            Assert.True(first.gameObject.activeSelf);
            // Both inspectors are closed so that later tests do not find them open.
            foreach (Robot each in two) RobotInspectorWindow.robotInspectorWindows[each].Close();
        }
    }
}
