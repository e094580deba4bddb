using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using EyeSim;
using EyeSim.Robots;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EndToEndTests
    {
        [Fact]
        public void ProgramDrivesTheRobotOfASimLoadedThroughStartSim()
        {
            Scene.Start();
            Send(34722, 18, Encoding.UTF8.GetBytes(TestSetup.DataFile("Sim/test.sim")));
            Scene.StepUntil(() => ObjectManager.Instance.RobotCount == 1 && Robot.SelectedRobot != null);

            using var program = new TcpClient("127.0.0.1", 34721);
            NetworkStream stream = program.GetStream();
            Assert.Equal(2, Receive(stream).type);   // handshake
            Assert.Equal(5, Receive(stream).type);   // ready

            Write(stream, 'x', Shorts(200, 0));      // VWSetSpeed 200 mm/s straight on
            Scene.StepUntil(() => Robot.SelectedRobot.ExecutedCommands.Count > 0);
            Player.Step(50, Scene.Frame);            // one second
            Write(stream, 'q');                      // VWGetPosition
            var (type, data) = Receive(stream);
            Assert.Equal(9, type);
            Assert.InRange(Short(data, 2), 190, 210);

            Write(stream, 'U', Int(2).Concat(Encoding.UTF8.GetBytes("Hi")).ToArray());   // LCDPrintf
            Scene.StepUntil(() => Robot.SelectedRobot.LCD != null);
            Player.Step(1, Scene.Frame);
            var screen = (Texture2D)Robot.SelectedRobot.LCD.GetComponent<RawImage>().texture;
            Assert.Contains(screen.GetPixels32(), p => p.r + p.g + p.b > 0);
        }

        static void Send(int port, byte type, byte[] data)
        {
            using var client = new TcpClient("127.0.0.1", port);
            client.GetStream().Write(Header(type, data.Length).Concat(data).ToArray());
        }

        static void Write(NetworkStream stream, char opcode, byte[] args = null)
        {
            byte[] data = new[] { (byte)opcode }.Concat(args ?? Array.Empty<byte>()).ToArray();
            stream.Write(Header(1, data.Length).Concat(data).ToArray());
        }

        // Replies are written while the program's commands run, so frames go on until one is there.
        static (int type, byte[] data) Receive(NetworkStream stream)
        {
            Scene.StepUntil(() => stream.DataAvailable);
            byte[] header = Read(stream, 5);
            return (header[0], Read(stream, (header[1] << 24) | (header[2] << 16) | (header[3] << 8) | header[4]));
        }

        static byte[] Read(NetworkStream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;) read += stream.Read(buffer, read, count - read);
            return buffer;
        }

        static byte[] Header(byte type, int size) => new[] { type }.Concat(Int(size)).ToArray();
        static byte[] Int(int value) => BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(value));
        static byte[] Shorts(short a, short b) => new[] { (byte)(a >> 8), (byte)a, (byte)(b >> 8), (byte)b };
        static short Short(byte[] data, int offset) => (short)((data[offset] << 8) | data[offset + 1]);
    }
}
