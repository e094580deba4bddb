/*
 * Connects programs to both robots of a two-robot sim and checks, by reading pixels, that drawing
 * commands land on the sending robot's own LCD window. Further cases show that text colour, font
 * size and font change the drawn glyph, that menu keys are labelled, and that a clicked key
 * reaches only its own program. Draw sends a batch, waits on the robot's executed-command count,
 * then steps one more frame so the texture is uploaded before any pixel is read.
 */
using System.Linq;
using EyeSim.Robots;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class LcdTests
    {
        // The robot's LCD window: 480 x 320 pixels, row 0 at the top.
        static Color32 Pixel(Robot robot, int x, int y) =>
            ((Texture2D)robot.LCD.GetComponent<RawImage>().texture).GetPixel(x, 319 - y);

        /// <summary>
        /// Only pixels exactly equal to the colour are counted.
        /// </summary>
        static int Count(Robot robot, Color32 colour) =>
            ((Texture2D)robot.LCD.GetComponent<RawImage>().texture).GetPixels32().Count(p => p.Equals(colour));

        static readonly Color32 Black = new Color32(0, 0, 0, 255), Red = new Color32(255, 0, 0, 255),
            Green = new Color32(0, 255, 0, 255), Blue = new Color32(0, 0, 255, 255), Magenta = new Color32(255, 0, 255, 255);

        // Sends the commands and steps until the robot has run them and its screen is uploaded.
        static void Draw(ProgramClient program, Robot robot, params (char opcode, byte[][] args)[] commands)
        {
            // The target is fixed before sending, so commands already run from earlier batches are
            // part of it.
            int done = robot.ExecutedCommands.Count + commands.Length;
            foreach (var (opcode, args) in commands) program.Send(opcode, args);
            Scene.StepUntil(() => robot.ExecutedCommands.Count == done);
            StandIn.Player.Step(1, Scene.Frame);
        }

        [Fact]
        public void EachRobotsProgramDrawsOnItsOwnLcdWindow()
        {
            var robots = LoadSim("two.sim");
            Robot robot = robots[0], other = robots[1];
            using var program = ConnectTo(robot);
            using var otherProgram = ConnectTo(other);

            // The other robot draws blue at (5, 5) first, so red at the same spot on this robot
            // shows the windows are separate.
            Draw(otherProgram, other, ('P', new[] { Short(5), Short(5), Int(0x0000FF) }));   // LCDSetPixel
            Draw(program, robot,
                ('P', new[] { Short(5), Short(5), Int(0xFF0000) }),
                ('A', new[] { Short(100), Short(100), Short(110), Short(110), Byte(1), Int(0x00FF00) }),   // LCDArea filled
                ('A', new[] { Short(200), Short(100), Short(210), Short(110), Byte(0), Int(0x00FF00) }),   // and framed
                ('n', new[] { Short(0), Short(300), Short(479), Short(300), Int(0x0000FF) }),            // LCDLine
                ('o', new[] { Short(300), Short(50), Short(10), Byte(0), Int(0xFF0000) }),                // LCDCircle
                ('w', new[] { Int(400), Int(200), Int(2), Int(1), new byte[] { 255, 0, 0, 0, 255, 0 } }));   // LCDImage
            Assert.NotSame(robot.LCD, other.LCD);
            Assert.Equal((Red, Blue), (Pixel(robot, 5, 5), Pixel(other, 5, 5)));
            // The filled area colours its middle (105, 105), while the framed one leaves the
            // middle black and colours its left edge at x 200.
            Assert.Equal((Green, Black, Green), (Pixel(robot, 105, 105), Pixel(robot, 205, 105), Pixel(robot, 200, 105)));
            // The line from x 0 to 479 on row 300 passes through its middle pixel.
            Assert.Equal(Blue, Pixel(robot, 240, 300));
            // Worked: a radius-10 circle at (300, 50) with fill 0 colours (310, 50) on its rim and
            // leaves the centre black.
            Assert.Equal((Red, Black), (Pixel(robot, 310, 50), Pixel(robot, 300, 50)));
            // The 2 by 1 image's bytes are read as RGB triples: 255, 0, 0 then 0, 255, 0 give red
            // at (400, 200) and green at (401, 200).
            Assert.Equal((Red, Green), (Pixel(robot, 400, 200), Pixel(robot, 401, 200)));

            Draw(program, robot, ('V', new byte[0][]),                                       // LCDClear
                ('t', new[] { Int(0xFF00FF), Int(0x000000) }), ('D', new[] { Short(10), Short(0) }),   // LCDSetColor, LCDSetPos row 10
                ('U', new[] { Sized("H") }));                                                // LCDPrintf
            // LCDClear has turned (5, 5) black again.
            Assert.Equal(Black, Pixel(robot, 5, 5));
            int[] rows = Enumerable.Range(0, 320).Where(y => Enumerable.Range(0, 480).Any(x => Pixel(robot, x, y).Equals(Magenta))).ToArray();
            // Row 10 of text falls somewhere between pixel rows 80 and 200, so only a loose range
            // is checked.
            Assert.InRange(rows.First(), 80, 200);
            int plain = Count(robot, Magenta);

            Draw(program, robot, ('V', new byte[0][]), ('T', new[] { Int(26) }), ('U', new[] { Sized("H") }));   // LCDSetFontSize
            int large = Count(robot, Magenta);
            Draw(program, robot, ('V', new byte[0][]), ('N', new[] { Int(2), Int(1) }), ('U', new[] { Sized("H") }));   // LCDSetFont COURIER bold
            // More magenta pixels mean a bigger or heavier glyph: size 26 draws more than the
            // default, and the bold font more again.
            Assert.True(plain < large && large < Count(robot, Magenta));

            Draw(program, robot, ('B', new[] { Sized("Go"), Sized(""), Sized("Stop"), Sized("") }),   // LCDMenu
                ('H', new[] { Byte(4), Int(0xFFFFFF), Int(0xFF0000), Sized("End") }));                 // LCDMenuI, the last key
            Button[] keys = robot.LCD.transform.Find("Buttons").GetComponentsInChildren<Button>(true);
            // Keys given an empty label stay inactive and are read as null here.
            Assert.Equal(new[] { "Go", null, "Stop", "End" },
                keys.Select(k => k.gameObject.activeSelf ? k.GetComponentInChildren<TextMeshProUGUI>().text : null));
            // The second colour given to LCDMenuI, red, becomes key 4's image colour.
            Assert.Equal(Red, (Color32)keys[3].GetComponent<Image>().color);
        }

        [Fact]
        public void AMenuKeyClickedReachesTheProgramThroughKeyReadAndKeyStatus()
        {
            var robots = LoadSim("two.sim");
            using var program = ConnectTo(robots[0]);
            using var otherProgram = ConnectTo(robots[1]);
            // Both programs open a menu so that both windows exist before a key is pressed on one
            // of them.
            program.Send('B', Sized("A"), Sized("B"), Sized("C"), Sized("D"));
            otherProgram.Send('B', Sized("A"), Sized("B"), Sized("C"), Sized("D"));
            Scene.StepUntil(() => robots[0].LCD != null && robots[1].LCD != null);
            Assert.Equal(0, ReadInt(program.Call('O'), 0));                  // KEYStatus: none pending

            // Invoking onClick presses key B2 directly, without pointer input.
            robots[0].LCD.transform.Find("Buttons/B2").GetComponent<Button>().onClick.Invoke();
            var (type, data) = program.Receive();                            // the key event
            // Type 16 is the key event, and its data carries the key number, 2 here.
            Assert.Equal((16, 2), (type, ReadInt(data, 0)));
            // After the event, KEYStatus reports one pending key until it is read.
            Assert.Equal(1, ReadInt(program.Call('O'), 0));
            Assert.Equal(2, ReadInt(program.Call('K'), 0));                  // KEYRead: key 2, bit 1
            Assert.Equal(0, ReadInt(program.Call('O'), 0));                  // read once
            Assert.Equal(0, ReadInt(otherProgram.Call('K'), 0));             // the other robot got nothing
        }
    }
}
