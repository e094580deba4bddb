using EyeSim;
using EyeSim.Import;
using EyeSim.Interactions;
using EyeSim.Robots;
using EyeSim.Robots.Commands;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class CameraTests
    {
        // Distance from the camera to the floor point at the centre of its view.
        static float ViewDistance(Transform camera) => camera.position.y / -camera.forward.y;

        [Fact]
        public void MouseOrbitsPansAndZoomsAtTheSettingsSpeedsAndTheToolbarResetsAndFollows()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/test.sim"));
            Scene.StepUntil(() => Robot.SelectedRobot != null);
            Ui.Click("Toolbar/Reset camera");
            Transform camera = Camera.main.transform;
            Vector3 startPosition = camera.position;
            Quaternion startRotation = camera.rotation;
            float startDistance = ViewDistance(camera);

            // A right drag of 100 pixels turns the view about the vertical by the orbit sensitivity.
            InputSimulation.SetMousePosition(new Vector2(500, 500));
            Player.Step(1, Scene.Frame);
            InputSimulation.HoldMouseButton(1);
            InputSimulation.SetMousePosition(new Vector2(600, 500));
            Player.Step(1, Scene.Frame);
            InputSimulation.ReleaseMouseButton(1);
            float yaw = Mathf.DeltaAngle(startRotation.eulerAngles.y, camera.eulerAngles.y);
            Assert.Equal(100f * Settings.OrbitSensitivity * 0.035f * Mathf.Rad2Deg, yaw, 2);
            Assert.Equal(startDistance, ViewDistance(camera), 3);

            // One notch of the wheel brings the camera the zoom speed's fraction closer.
            InputSimulation.Scroll(new Vector2(0, 1));
            Player.Step(1, Scene.Frame);
            Assert.Equal(startDistance / (1f + Settings.ScrollZoomSpeed), ViewDistance(camera), 3);

            // A middle drag moves the view, not its angle.
            Quaternion rotation = camera.rotation;
            Vector3 position = camera.position;
            InputSimulation.HoldMouseButton(2);
            InputSimulation.SetMousePosition(new Vector2(500, 400));
            Player.Step(1, Scene.Frame);
            InputSimulation.ReleaseMouseButton(2);
            Assert.Equal(rotation, camera.rotation);
            Assert.True(Vector3.Distance(position, camera.position) > 0.05f);

            // W moves along the floor at the pan speed.
            position = camera.position;
            InputSimulation.Hold(Key.W);
            Player.Step(10, Scene.Frame);
            InputSimulation.Release(Key.W);
            Player.Step(1, Scene.Frame);
            Assert.Equal(Settings.PanSpeed * 10 * Scene.Frame, Vector3.Distance(position, camera.position), 2);

            // Ctrl and the reset key restore the starting view, as the toolbar button does.
            InputSimulation.Hold(Key.LeftCtrl);
            InputSimulation.Press(Key.R);
            Player.Step(1, Scene.Frame);
            InputSimulation.Release(Key.LeftCtrl);
            Assert.Equal(startPosition, camera.position);
            Assert.Equal(startRotation, camera.rotation);

            // Following: the camera keeps its offset to the selected robot as it drives.
            Robot robot = Robot.SelectedRobot;
            Ui.Click("Toolbar/Follow robot");
            Player.Step(1, Scene.Frame);
            Vector3 offset = camera.position - robot.transform.position, from = robot.transform.position;
            robot.AddCommand(new VWSetSpeedCommand(robot.GetComponent<IVWDrive>(), 0.5f, 0f));
            Player.Step(25, Scene.Frame);
            Assert.True(Vector3.Distance(from, robot.transform.position) > 0.2f);
            Assert.Equal(offset, camera.position - robot.transform.position);
            // The toolbar's reset also ends following.
            Ui.Click("Toolbar/Reset camera");
            Player.Step(5, Scene.Frame);
            Assert.Equal(startPosition, camera.position);
        }

        // The wheel zooms; in trackpad mode a two-finger scroll orbits, with Ctrl zooms and with Shift pans.
        [Theory]
        [InlineData(false, Key.None, "zoom")]
        [InlineData(true, Key.None, "orbit")]
        [InlineData(true, Key.LeftCtrl, "zoom")]
        [InlineData(true, Key.LeftShift, "pan")]
        public void ScrollMovesTheViewAsTheTrackpadSettingSays(bool trackpad, Key held, string move)
        {
            Scene.Start();
            Ui.Click("Toolbar/Reset camera");
            Transform camera = Camera.main.transform;
            Vector3 position = camera.position;
            Quaternion rotation = camera.rotation;
            Settings.TrackpadMode = trackpad;
            try
            {
                if (held != Key.None) InputSimulation.Hold(held);
                InputSimulation.Scroll(new Vector2(0, 1));
                Player.Step(1, Scene.Frame);
                if (held != Key.None) InputSimulation.Release(held);
            }
            finally
            {
                Settings.TrackpadMode = false;
            }
            Vector3 shift = camera.position - position;
            string seen = camera.rotation != rotation ? "orbit"
                : Vector3.Cross(shift.normalized, camera.forward).magnitude < 1e-3f ? "zoom" : "pan";
            Assert.True(shift.magnitude > 1e-3f);
            Assert.Equal(move, seen);
            Ui.Click("Toolbar/Reset camera");
        }
    }
}