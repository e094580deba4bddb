/*
 * Checks that the frame stability monitor writes a per-frame CSV and a summary CSV to the
 * persistent data folder, marks frames for the number keys pressed, and counts a long frame as a
 * hitch. The host stays inactive while runLabel is set so the label is in place when the monitor
 * starts; its space becomes an underscore in the file names.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests
{
    public class FrameMonitorTests
    {
        [Fact]
        public void KeysMarkFramesAndTheSummaryCountsHitches()
        {
            Scene.Start();
            GameObject host = new GameObject("Monitor");
            host.SetActive(false);
            SetupFrameStabilityMonitor monitor = host.AddComponent<SetupFrameStabilityMonitor>();
            monitor.runLabel = "marks test";
            host.SetActive(true);

            // Where the locale writes decimals with a comma, the files still hold points.
            TestSetup.WithDecimalComma(() =>
            {
                Player.Step(2, Scene.Frame);
                InputSimulation.Press(Key.Digit1);
                Player.Step(1, Scene.Frame);
                Player.Step(1, 0.08f);            // a hitch
                InputSimulation.Press(Key.Digit0);
                Player.Step(1, Scene.Frame);
                // Destroying the host ends the run, and both files are read only after it.
                Object.DestroyImmediate(host);
            });

            string folder = Application.persistentDataPath;
            string[] detail = File.ReadAllLines(Directory.GetFiles(folder, "setup_frame_times_marks_test_*.csv").Single());
            Assert.Equal("frame,elapsed_s,delta_ms,fps,rolling_fps,hitch,event", detail[0]);
            // Six lines are the header and the five stepped frames.
            Assert.Equal(6, detail.Length);
            // Worked: the frame after Digit1 is 20 ms at 50 fps, and its event column reads
            // load_robot.
            Assert.EndsWith(",20.0000,50.0000,50.0000,0,load_robot", detail[3]);
            // Worked: the 80 ms frame runs at 12.5 fps; the rolling 28.5714 is four frames over
            // 0.14 s; and the hitch flag is 1.
            Assert.EndsWith(",80.0000,12.5000,28.5714,1,", detail[4]);
            Assert.EndsWith(",0,end_marker", detail[5]);

            string[] summary = File.ReadAllLines(Directory.GetFiles(folder, "setup_frame_summary_marks_test_*.csv").Single());
            Assert.Contains("frames,5", summary);
            Assert.Contains("p50_delta_ms,20.0000", summary);
            Assert.Contains("max_delta_ms,80.0000", summary);
            Assert.Contains("hitch_count,1", summary);
            // One hitch in five frames is 20 percent.
            Assert.Contains("hitch_percent,20.0000", summary);
        }
    }
}
