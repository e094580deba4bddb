/*
 * Checks sensor commands over a program connection: the PSD distance and its beam, lidar scans
 * with and without LIDARSet, camera images at the size CAMSet gives, and what a robot without
 * these sensors answers. Distances are millimetres from the robot to the inner faces of the walls,
 * 10 mm in from the square's edges.
 */
using System.Linq;
using EyeSim;
using EyeSim.Robots;
using EyeSim.UI;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    // The sensor robot stands at (500, 1000) facing +y in a 2 m square whose walls are 20 mm thick.
    public class SensorTests
    {
        [Fact]
        public void PsdGetMeasuresToTheWallInFrontAndTheBeamsShow()
        {
            Robot robot = LoadSim("vis.sim")[0];
            using var program = ConnectTo(robot);
            // 2000 − 10 − 1000 − 50 = 940: the wall face, less the robot's position, less the
            // sensor's offset.
            Assert.Equal(940f, ReadFloat(program.Call('p', Int(1)), 0), 1f);   // PSDGet PSD_FRONT, 50 mm ahead of the centre

            // After these two commands the front PSD reads 200 mm less (740). The reply to 'L'
            // comes as packet type 13, not 9.
            program.Send('y', Float(200), Float(400));
            program.Send('L');
            Assert.Equal(13, program.Receive().type);
            Assert.Equal(740f, ReadFloat(program.Call('p', Int(1)), 0), 1f);

            GameObject beam = robot.GetComponentInChildren<PSDComponent>().transform.Find("Visualization").gameObject;
            Assert.True(beam.activeSelf);                                       // settings VIS
            RobotInspectorWindow.OpenWindow(robot);
            var window = RobotInspectorWindow.robotInspectorWindows[robot];
            // The finally clause closes the inspector even when a toggle assert fails.
            try
            {
                Toggle visualise = window.GetComponentsInChildren<Toggle>(true).Single(t => t.name == "Visualise");
                visualise.isOn = false;
                Assert.False(beam.activeSelf);
                visualise.isOn = true;
                Assert.True(beam.activeSelf);
            }
            finally { window.Close(); }
        }

        [Fact]
        public void LidarGetScansClockwiseFromBehindWithThePointsLidarSetAsks()
        {
            using var program = ConnectTo(LoadSim("two.sim")[0]);
            byte[] scan = program.Call('l');                                    // LIDARGet, as the robot file sets it
            // Four bytes per reading, so the robot file's scan has 360 points.
            Assert.Equal(360, scan.Length / 4);
            // Index 0 is behind (1000 − 10 = 990), 90 is left (500 − 10 = 490), 180 is ahead (990)
            // and 270 is right (2000 − 10 − 500 = 1490).
            Assert.Equal(new[] { 990, 490, 990, 1490 }, new[] { 0, 90, 180, 270 }.Select(i => ReadInt(scan, 4 * i)));

            // The reply is the single byte 1.
            Assert.Equal(new byte[] { 1 }, program.Call('j', Int(180), Int(0), Int(4)));   // LIDARSet 180 degrees, 4 points
            scan = program.Call('l');
            // Four points 45° apart from the left: 490, then 490·√2 ≈ 693, then 990 ahead, then
            // 990·√2 ≈ 1400.
            Assert.Equal(new[] { 490, 693, 990, 1400 }, Enumerable.Range(0, 4).Select(i => ReadInt(scan, 4 * i)));
        }

        [Fact]
        public void CamGetGivesTheBackgroundColourAtTheSizeCamSetAsks()
        {
            Robot robot = LoadSim("two.sim")[0];
            using var program = ConnectTo(robot);
            Color32 sky = Settings.CameraBackgroundColor;

            program.Send('F', Int(1), Int(80), Int(60));                        // CAMSet camera 1 to 80 x 60
            Scene.StepUntil(() => robot.ExecutedCommands.Count == 1);
            // One more frame after CAMSet runs, before the image is read.
            Player.Step(1, Scene.Frame);
            byte[] image = program.Call('f', Int(1));                           // CAMGet: RGB rows
            Assert.Equal(80 * 60 * 3, image.Length);
            // Chunk(3) splits the rows into RGB triples, and every one must equal the background
            // colour.
            Assert.All(image.Chunk(3), p => Assert.Equal(new[] { sky.r, sky.g, sky.b }, p));
            byte[] gray = program.Call('g', Int(1));                            // CAMGetGray
            Assert.Equal(80 * 60, gray.Length);
            // Luminance weights with truncation: for (100, 150, 200), 29.9 + 88.05 + 22.8 = 140.75
            // gives 140.
            Assert.All(gray, g => Assert.Equal((byte)(0.299f * sky.r + 0.587f * sky.g + 0.114f * sky.b), g));

            program.Send('G', Int(1));                                          // CAMRelease
            // Four commands by now: CAMSet, CAMGet, CAMGetGray and CAMRelease.
            Scene.StepUntil(() => robot.ExecutedCommands.Count == 4);
            Assert.False(robot.GetComponentInChildren<Camera>().enabled);
            Assert.Equal(image, program.Call('f', Int(1)));                     // the last frame stays
        }

        [Fact]
        public void ARobotWithoutTheSensorStillAnswersItsProgram()
        {
            using var program = ConnectTo(LoadSim("bare.sim")[0]);
            // Every int32 reading is 9999.
            Assert.All(program.Call('l').Chunk(4), r => Assert.Equal(9999, ReadInt(r, 0)));   // LIDARGet: an empty scan
            program.Send('f', Int(1));                                          // CAMGet: refused, not left waiting
            // The refusal comes as packet type 15, so Receive returns instead of timing out.
            Assert.Equal(15, program.Receive().type);

            program.Call('j', Int(360), Int(0), Int(4));                        // LIDARSet gives it a lidar
            byte[] scan = program.Call('l');
            // 360° over 4 points gives 90° steps, the same four distances that the full scan gives
            // at indices 0, 90, 180 and 270.
            Assert.Equal(new[] { 990, 490, 990, 1490 }, Enumerable.Range(0, 4).Select(i => ReadInt(scan, 4 * i)));
        }
    }
}
