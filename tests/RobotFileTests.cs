/*
 * Tests that robot files, in text or JSON form, loaded through the File menu or the importer,
 * become robot templates of the right kind, shape and parts. They also check that a file which
 * fails leaves the template lists unchanged and shows its error. Scene.Start runs the player only
 * once per test run, so templates from earlier tests stay behind. Each test therefore reads the
 * newest template or compares counts taken before its own import.
 */
using System;
using System.Linq;
using EyeSim;
using EyeSim.Import;
using EyeSim.Robots;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class RobotFileTests
    {
        /// <summary>
        /// Assumes each import appends its template at the end of RobotPrefabs; after a failed
        /// import this would still give an earlier robot, so the failure test compares counts
        /// instead.
        /// </summary>
        static Robot LastLoaded => ObjectManager.Instance.RobotPrefabs.Last();

        /// <summary>
        /// Allows 1e-4 m, a tenth of a millimetre, for float rounding in the millimetre-to-metre
        /// conversion, and names both vectors if it fails.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) =>
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, $"Expected {expected}, got {actual}");

        [Fact]
        public void LoadRobotMenuBuildsTheRobotTheFileDescribes()
        {
            Scene.Start();
            Dialog.Answer(TestSetup.DataFile("Robots/diff.robi"), () => Ui.Click("MenuBar/File/Dropdown/Load Robot..."));

            Robot robot = LastLoaded;
            Assert.IsType<DifferentialDriveRobot>(robot);
            Assert.Equal("DiffBot", robot.name);
            // Axle 30 mm up, wheels 60 mm either side of it; the body's 2 kg is cut to a tenth for the wheels.
            Near(new Vector3(0f, 0.03f, 0f), robot.transform.Find("Wheels").localPosition);
            Near(new Vector3(0.06f, 0f, 0f), robot.transform.Find("Wheels/RightWheel").localPosition);
            Near(new Vector3(-0.06f, 0f, 0f), robot.transform.Find("Wheels/LeftWheel").localPosition);
            // 2 kg cut to a tenth gives 0.2, compared to four decimals.
            Assert.Equal(0.2f, robot.GetComponent<Rigidbody>().mass, 4);
            // File x right, y forward, z up in mm: the PSD at 0 50 50 and the camera at 0 50 100.
            Near(new Vector3(0f, 0.05f, 0.05f), robot.transform.Find("PSD/PSD_FRONT").localPosition);
            // The file's (0, 50, 100) mm becomes (0, 0.1, 0.05) m: the file's z up is the scene's
            // y and its y forward is the scene's z.
            Near(new Vector3(0f, 0.1f, 0.05f), robot.transform.Find("CameraServo").localPosition);
        }

        // Each drive keyword builds its own kind of robot: a template kept out of the scene under its file's name.
        [Theory]
        [InlineData("Robots/ackermann.robi", typeof(AckermannRobot), "Kart", typeof(SphereCollider), 4)]
        [InlineData("Robots/sub.robi", typeof(SubmarineRobot), "Sub", typeof(ThrusterComponent), 2)]
        [InlineData("Robots/arm.robi", typeof(ManipulatorRobot), "TextArm", typeof(GripperComponent), 1)]
        [InlineData("Robots/diffarm.robi", typeof(DifferentialDriveRobot), "DiffArm", typeof(RevoluteComponent), 1)]
        [InlineData("arm.json", typeof(ManipulatorRobot), "TestArm", typeof(PrismaticComponent), 1)]
        public void EachDriveBuildsItsKindOfRobot(string file, Type kind, string name, Type part, int parts)
        {
            Scene.Start();
            ImportWrapper.ImportRobot(TestSetup.DataFile(file));

            Robot robot = LastLoaded;
            Assert.IsType(kind, robot);
            Assert.Equal(name, robot.name);
            Assert.False(robot.gameObject.activeInHierarchy);
            // Templates are inactive, so includeInactive must be true or no parts would be
            // counted.
            Assert.Equal(parts, robot.GetComponentsInChildren(part, true).Length);
        }

        // A required line missing fails the file, and no half-built robot stays among the templates.
        [Theory]
        [InlineData("Robots/noaxis.robi", "axis property is required")]
        [InlineData("Robots/nowheel.robi", "no 'wheel' line")]
        [InlineData("Robots/noarm.robi", "no 'parameters' line")]
        public void ARobotFileThatFailsIsReportedAndNotLoaded(string file, string error)
        {
            Scene.Start();
            // A failed file must add neither a RobotPrefabs entry nor a child under
            // ObjectPrefabContainer, so both counts are taken before the import.
            int loaded = ObjectManager.Instance.RobotPrefabs.Count;
            int templates = ObjectManager.Instance.ObjectPrefabContainer.childCount;
            ImportWrapper.ImportRobot(TestSetup.DataFile(file));
            Player.Step(1, Scene.Frame);
            try
            {
                Assert.Equal(loaded, ObjectManager.Instance.RobotPrefabs.Count);
                Assert.Equal(templates, ObjectManager.Instance.ObjectPrefabContainer.childCount);
                string message = Ui.Find("Windows/ErrorWindow/Message").GetComponent<TMP_Text>().text;
                Assert.Contains(error, message);
            }
            finally
            {
                // Closing in finally keeps a failed assertion from leaving the error window open
                // for later tests in the same shared scene.
                Ui.Click("Windows/ErrorWindow/Close");
            }
        }
    }
}
