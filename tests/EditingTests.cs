/*
 * Drives the scene editor through simulated mouse and key input. It checks that dragging a robot,
 * adding walls and shapes, deleting a selection and dragging a transform gizmo handle change the
 * world, and that Undo, Redo or Escape put it back. Each test starts the scene and imports the
 * same sim file. The mouse is aimed at world positions by projecting them through the main camera,
 * then the player steps a frame so the input is seen. Positions on the floor are compared in x and
 * z only.
 */
using System.Linq;
using System.Reflection;
using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using EyeSim.World;
using EyeSim.Gizmos;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class EditingTests
    {
        /// <summary>
        /// Projects the world point to screen space and moves the mouse there; the one-frame step
        /// lets the input system and the editor take up the new position before the next action.
        /// </summary>
        static void PointAt(Vector3 world)
        {
            InputSimulation.SetMousePosition(Camera.main.WorldToScreenPoint(world));
            Player.Step(1, Scene.Frame);
        }

        /// <summary>
        /// A click is a move and then a press, each followed by one frame, so the press lands where
        /// the pointer already is.
        /// </summary>
        static void ClickAt(Vector3 world)
        {
            PointAt(world);
            InputSimulation.PressMouseButton(0);
            Player.Step(1, Scene.Frame);
        }

        // Where it stands on the floor, to a millimetre.
        static void StandsAt(Vector3 expected, Transform transform) =>
            Assert.True(Vector2.Distance(new Vector2(expected.x, expected.z), new Vector2(transform.position.x, transform.position.z)) < 1e-3f,
                $"{transform.name} at {transform.position}, not {expected}");

        [Fact]
        public void DragAddWallAndAddShapeEachUndoAndRedo()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/camera.sim"));
            Scene.StepUntil(() => ObjectManager.Instance.RobotCount == 1);
            // The camera is reset first so that the world-to-screen projections below are taken
            // from its reset view.
            Ui.Click("Toolbar/Reset camera");
            Robot robot = ObjectManager.Instance.GetAllRobots().Single();
            Vector3 start = robot.transform.position;

            // Drag the robot to another spot on the floor, turning it with the rotate right key.
            Quaternion heading = robot.transform.rotation;
            PointAt(start);
            InputSimulation.HoldMouseButton(0);
            // OnBeginDrag is called directly with a left-button event, so the drag starts without
            // depending on the event system's raycast hitting the robot.
            robot.OnBeginDrag(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            PointAt(new Vector3(1.2f, 0f, 1f));
            // The key is held over exactly one PointAt step, so the expected turn below is 90
            // degrees per second times one frame.
            InputSimulation.Hold(Key.RightBracket);
            PointAt(new Vector3(1.3f, 0f, 1.2f));
            InputSimulation.Release(Key.RightBracket);
            InputSimulation.ReleaseMouseButton(0);
            // Two frames after the release let the drop finish before the final pose is read.
            Player.Step(2, Scene.Frame);
            Vector3 moved = robot.transform.position;
            StandsAt(new Vector3(1.3f, 0f, 1.2f), robot.transform);
            // Worked: with a 0.02 s frame the turn is 1.8 degrees, checked to two decimals.
            Assert.Equal(90f * Scene.Frame, Quaternion.Angle(heading, robot.transform.rotation), 2);
            Ui.Click("Toolbar/Undo");
            // Undo restores the exact start pose, so plain equality is used rather than a
            // tolerance.
            Assert.Equal(start, robot.transform.position);
            Assert.Equal(heading, robot.transform.rotation);
            Ui.Click("Toolbar/Redo");
            Assert.Equal(moved, robot.transform.position);

            // A wall: the first click fixes its start, the second its end.
            int walls = WorldManager.Instance.Environment.walls.Count;
            Ui.Click("Toolbar/Add wall");
            ClickAt(new Vector3(0.4f, 0f, 1.5f));
            ClickAt(new Vector3(1.4f, 0f, 1.5f));
            Wall wall = WorldManager.Instance.Environment.walls.Last();
            Assert.Equal(walls + 1, WorldManager.Instance.Environment.walls.Count);
            // Worked: from x 0.4 to 1.4 at z 1.5 the wall's centre stands at (0.9, 1.5) and its x
            // scale is the 1 m length.
            StandsAt(new Vector3(0.9f, 0f, 1.5f), wall.transform);
            Assert.Equal(1f, wall.transform.localScale.x, 3);
            Ui.Click("Toolbar/Undo");
            // Undo of an add deactivates the wall object instead of destroying it, so the same
            // reference is active again after Redo.
            Assert.False(wall.gameObject.activeSelf);
            Ui.Click("Toolbar/Redo");
            Assert.True(wall.gameObject.activeSelf);

            // A shape stands where the click puts it.
            Ui.Click("Toolbar/Add shape");
            ClickAt(new Vector3(0.5f, 0f, 1.2f));
            // Single expects camera.sim to bring no shapes, so the one found is the shape just
            // added.
            Shape shape = WorldManager.Instance.Environment.shapes.Single();
            StandsAt(new Vector3(0.5f, 0f, 1.2f), shape.transform);
            Ui.Click("Toolbar/Undo");
            Assert.False(shape.gameObject.activeSelf);
            Ui.Click("Toolbar/Redo");
            Assert.True(shape.gameObject.activeSelf);
        }

        [Fact]
        public void EscapeCancelsADragOrAnAddAndLeavesTheWorldAsItWas()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/camera.sim"));
            Scene.StepUntil(() => ObjectManager.Instance.RobotCount == 1);
            Ui.Click("Toolbar/Reset camera");
            Robot robot = ObjectManager.Instance.GetAllRobots().Single();
            Vector3 start = robot.transform.position;
            // A table top whose near edge overhangs the floor that the cursor points at.
            GameObject table = GameObject.CreatePrimitive(PrimitiveType.Cube);
            table.transform.localScale = new Vector3(0.6f, 0.02f, 0.6f);
            // Worked: the 0.6 m top centred at (1.2, 1.25) spans x 0.9 to 1.5 and z 0.95 to 1.55
            // at 0.4 m up, so the drag target (1.2, 0, 1) lies under it.
            table.transform.position = new Vector3(1.2f, 0.4f, 1.25f);

            PointAt(start);
            InputSimulation.HoldMouseButton(0);
            robot.OnBeginDrag(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
            PointAt(new Vector3(1.2f, 0f, 1f));
            // The position is read mid-drag, before Escape, to check that the robot followed the
            // floor and not the table top between it and the camera.
            Vector3 dragged = robot.transform.position;
            InputSimulation.Press(Key.Escape);
            Player.Step(1, Scene.Frame);
            // The button is let go only after Escape, so the release must not complete the
            // cancelled drag.
            InputSimulation.ReleaseMouseButton(0);
            Player.Step(2, Scene.Frame);
            Object.Destroy(table);
            Assert.True(dragged.y < 0.1f, $"on the table, at {dragged}");
            // Escape puts the robot back at its exact start position.
            Assert.Equal(start, robot.transform.position);

            int walls = WorldManager.Instance.Environment.walls.Count;
            Ui.Click("Toolbar/Add wall");
            ClickAt(new Vector3(0.4f, 0f, 1.5f));
            // Escape after only the first click drops the half-made wall.
            InputSimulation.Press(Key.Escape);
            Player.Step(2, Scene.Frame);
            Assert.Equal(walls, WorldManager.Instance.Environment.walls.Count);
            // Beyond the list count, no stray Wall object may be left in the scene outside the
            // environment's list.
            Assert.Empty(Object.FindObjectsByType<Wall>(FindObjectsSortMode.None).Where(w => !WorldManager.Instance.Environment.walls.Contains(w)));
        }

        [Fact]
        public void ClickSelectsAWallOrShapeAndDeleteRemovesIt()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/camera.sim"));
            // One frame lets the import build the walls that the test reads from the list.
            Player.Step(1, Scene.Frame);
            WorldContainer world = WorldManager.Instance.Environment;
            Wall wall = world.walls[0];
            // A single-click event is passed straight to the wall to select it.
            wall.OnPointerClick(new PointerEventData(EventSystem.current) { clickCount = 1 });
            Assert.Same(wall, EnvironmentSelection.Selected);
            InputSimulation.Press(Key.Delete);
            Player.Step(2, Scene.Frame);
            // Unity's overloaded == reports a destroyed object as null, so this checks that Delete
            // destroyed the wall rather than only deactivating it as Undo of an add does.
            Assert.True(wall == null);
            Assert.DoesNotContain(wall, world.walls);

            Ui.Click("Toolbar/Add shape");
            ClickAt(new Vector3(0.5f, 0f, 1.2f));
            Shape shape = world.shapes.Single();
            shape.OnPointerClick(new PointerEventData(EventSystem.current) { clickCount = 1 });
            Assert.Same(shape, EnvironmentSelection.Selected);
            // Backspace deletes the selection as Delete does, and the notifier's text names the
            // kind of object removed.
            InputSimulation.Press(Key.Backspace);
            Player.Step(2, Scene.Frame);
            Assert.True(shape == null);
            Assert.Empty(world.shapes);
            Assert.Equal("Deleted Shape", EyeSim.Logging.Notifier.Instance.transform.Find("Notification/Text").GetComponent<TMPro.TMP_Text>().text);
        }

        [Fact]
        public void GizmoAxisDragMovesItsObjectAlongTheAxisUndoably()
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/camera.sim"));
            Ui.Click("Toolbar/Reset camera");
            GameObject box = GameObject.CreatePrimitive(PrimitiveType.Cube);
            // The box stays inactive while the gizmo is added and its private gizmoCamera field is
            // set by reflection, so the camera is in place when the component is enabled.
            box.SetActive(false);
            box.transform.position = new Vector3(1f, 0.1f, 1f);
            TransformGizmo gizmo = box.AddComponent<TransformGizmo>();
            typeof(RuntimeGizmo).GetField("gizmoCamera", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gizmo, Camera.main);
            box.SetActive(true);
            try
            {
                Player.Step(1, Scene.Frame);   // drawn once, so its handles have their places on screen
                Vector2 origin = Camera.main.WorldToScreenPoint(box.transform.position);
                // The screen direction of the world x axis comes from projecting a point 1 cm
                // along it, so the drag follows the arrow as the camera sees it.
                Vector2 along = ((Vector2)Camera.main.WorldToScreenPoint(box.transform.position + Vector3.right * 0.01f) - origin).normalized;

                // Press on the X arrow, drag 100 pixels along it and let go.
                InputSimulation.SetMousePosition(origin + along * 50f);
                Player.Step(1, Scene.Frame);
                InputSimulation.HoldMouseButton(0);
                Player.Step(1, Scene.Frame);
                InputSimulation.SetMousePosition(origin + along * 150f);
                Player.Step(1, Scene.Frame);
                InputSimulation.ReleaseMouseButton(0);
                Player.Step(1, Scene.Frame);

                Vector3 moved = box.transform.position;
                // Only a lower bound on x is checked, because the metres per pixel depend on the
                // camera; y and z must stay put to four decimals.
                Assert.True(moved.x > 1.1f, $"moved to {moved}");
                Assert.Equal(0.1f, moved.y, 4);
                Assert.Equal(1f, moved.z, 4);
                Ui.Click("Toolbar/Undo");
                Assert.Equal(new Vector3(1f, 0.1f, 1f), box.transform.position);
                Ui.Click("Toolbar/Redo");
                Assert.Equal(moved, box.transform.position);
            }
            finally
            {
                // The box is destroyed even when an assertion fails, so it does not outlive the
                // test.
                Object.Destroy(box);
            }
        }
    }
}
