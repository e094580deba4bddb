using System;
using EyeSim.Robots;
using StandIn;
using Xunit;
using static Tests.ProgramClient;

namespace Tests
{
    public class DrivingTests
    {
        // VWGetPosition: x, y in mm and phi in degrees counter-clockwise, as int16.
        static void AssertPose(ProgramClient program, int x, int y, int phi)
        {
            byte[] pose = program.Call('q');
            Assert.InRange(ReadShort(pose, 0), x - 5, x + 5);
            Assert.InRange(ReadShort(pose, 2), y - 5, y + 5);
            Assert.InRange(ReadShort(pose, 4), phi - 2, phi + 2);
        }

        static void Wait(ProgramClient program)
        {
            program.Send('L');                                   // VWWait
            Assert.Equal(13, program.Receive().type);
        }

        [Fact]
        public void VWCommandsDriveTheRobotAndReportItsOdometry()
        {
            Robot robot = LoadSim("two.sim")[0];                 // at (500, 1000) facing +y
            using var program = ConnectTo(robot);

            program.Send('Q', Short(0), Short(0), Short(0));     // VWSetPosition
            AssertPose(program, 0, 0, 0);

            program.Send('y', Float(300), Float(300));           // VWStraight 300 mm at 300 mm/s
            Assert.Equal(0, program.Call('Z')[0]);               // VWDone
            Assert.InRange(ReadInt(program.Call('z'), 0), 100, 299);   // VWRemain, mm
            Wait(program);
            Assert.Equal(1, program.Call('Z')[0]);
            AssertPose(program, 0, 300, 0);                      // forward is +y
            Assert.Equal(1.3f, robot.transform.position.z, 0.005f);   // and the body went there

            program.Send('Y', Float(MathF.PI / 2), Float(1));    // VWTurn a quarter counter-clockwise
            Wait(program);
            AssertPose(program, 0, 300, 90);

            program.Send('C', Float(100 * MathF.PI), Float(-MathF.PI / 2), Float(200));  // VWCurve a quarter clockwise, radius 200
            Wait(program);
            AssertPose(program, -200, 500, 0);

            program.Send('x', Short(200), Short(30));            // VWSetSpeed 200 mm/s, 30 deg/s
            byte[] speed = program.Call('X');                    // VWGetSpeed
            Assert.Equal((200, 30), (ReadInt(speed, 0), ReadInt(speed, 4)));
            program.Send('x', Short(0), Short(0));

            program.Send('Q', Short(1000), Short(-500), Short(45));
            AssertPose(program, 1000, -500, 45);
        }

        [Fact]
        public void MotorDriveTurnsItsWheelAndEncoderReadCountsTheDegrees()
        {
            Robot robot = LoadSim("two.sim")[0];
            using var program = ConnectTo(robot);

            program.Send('m', Int(1), Int(50));                  // MOTORDrive: the left wheel at 50 % of 0.6 m/s
            byte[] speed = program.Call('X');                    // pivots clockwise about the right wheel
            Assert.Equal((150, -143), (ReadInt(speed, 0), ReadInt(speed, 4)));
            Player.Step(25, Scene.Frame);
            program.Send('m', Int(1), Int(0));
            Scene.StepUntil(() => robot.ExecutedCommands.Count == 3);

            // The left wheel's arc is the turn times the 120 mm track: on a wheel of 30 mm radius,
            // one tick per degree, that is 4 ticks per degree the robot turned.
            float turned = robot.transform.eulerAngles.y;
            Assert.InRange(turned, 60f, 90f);
            Assert.InRange(ReadInt(program.Call('e', Int(1)), 0), 4 * turned - 2, 4 * turned + 2);   // ENCODERRead
            Assert.Equal(0, ReadInt(program.Call('e', Int(2)), 0));
        }
    }
}
