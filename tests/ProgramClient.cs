using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EyeSim;
using EyeSim.Import;
using EyeSim.Networking;
using EyeSim.Robots;
using StandIn;
using Xunit;

namespace Tests
{
    // A robot program's end of the connection: packets of [type][int32 size][data] over TCP, the
    // data of a command being [opcode][arguments], all big-endian. The server's threads and the
    // robot's commands only move while frames run, so reading steps frames until a reply is there.
    sealed class ProgramClient : IDisposable
    {
        // The server listens where EYESIM_BIND says, so a run can keep off ports that another
        // program on this machine holds.
        internal static readonly string Host = Environment.GetEnvironmentVariable("EYESIM_BIND") ?? "127.0.0.1";
        internal const int ProgramPort = 34721, SimPort = 34722;

        readonly TcpClient client;
        readonly NetworkStream stream;

        ProgramClient()
        {
            client = new TcpClient(Host, ProgramPort);
            stream = client.GetStream();
        }

        // Opens a sim as the Open menu does and gives its robots in the order it places them.
        internal static List<Robot> LoadSim(string file)
        {
            Scene.Start();
            ImportWrapper.ImportSim(TestSetup.DataFile("Sim/" + file), silent: true);
            Player.Step(1, Scene.Frame);
            return ObjectManager.Instance.GetAllRobots();
        }

        // Connects as a program does and reads the handshake and ready packets.
        internal static ProgramClient Connect()
        {
            var program = new ProgramClient();
            Assert.Equal(2, program.Receive().type);
            Assert.Equal(5, program.Receive().type);
            return program;
        }

        // Connects for the robot that a click selects.
        internal static ProgramClient ConnectTo(Robot robot)
        {
            robot.Select();
            return Connect();
        }

        // Connects without reading anything.
        internal static ProgramClient Open() => new ProgramClient();

        // STARTSIM: a sim file's path as packet type 18 on the sim port.
        internal static void StartSim(string path)
        {
            using var cli = new TcpClient(Host, SimPort);
            byte[] data = Encoding.UTF8.GetBytes(path);
            cli.GetStream().Write(Header(18, data.Length).Concat(data).ToArray());
        }

        internal void Send(char opcode, params byte[][] args)
        {
            byte[] data = new[] { (byte)opcode }.Concat(args.SelectMany(a => a)).ToArray();
            int queued = Server.Instance.MessageQueue.Count;
            stream.Write(Header(1, data.Length).Concat(data).ToArray());
            // The server reads on its own thread: wait, running no frame, until it has queued the
            // command, so that the frames between two commands don't depend on the machine. A
            // paused simulation may leave it unread, and the wait then gives up.
            SpinWait.SpinUntil(() => Server.Instance.MessageQueue.Count > queued, 2000);
        }

        internal (int type, byte[] data) Receive(int maxFrames = 500)
        {
            Scene.StepUntil(() => stream.DataAvailable, maxFrames);
            byte[] header = Read(5);
            return (header[0], Read(ReadInt(header, 1)));
        }

        // A command that the program waits on: its reply data (type 9).
        internal byte[] Call(char opcode, params byte[][] args)
        {
            Send(opcode, args);
            var (type, data) = Receive();
            Assert.Equal(9, type);
            return data;
        }

        byte[] Read(int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0; read < count;) read += stream.Read(buffer, read, count - read);
            return buffer;
        }

        public void Dispose() => client.Dispose();

        static byte[] Header(byte type, int size) => new[] { type }.Concat(Int(size)).ToArray();

        internal static byte[] Int(int value) => BitConverter.GetBytes(IPAddress.HostToNetworkOrder(value));
        internal static byte[] Short(int value) => new[] { (byte)(value >> 8), (byte)value };
        internal static byte[] Byte(int value) => new[] { (byte)value };
        internal static byte[] Float(float value) => Int(BitConverter.SingleToInt32Bits(value));
        internal static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);
        // A string as the LCD commands carry it: int32 length, then the UTF-8 bytes.
        internal static byte[] Sized(string text) => Int(Text(text).Length).Concat(Text(text)).ToArray();

        internal static short ReadShort(byte[] data, int offset) => (short)((data[offset] << 8) | data[offset + 1]);
        internal static int ReadInt(byte[] data, int offset) =>
            (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        internal static float ReadFloat(byte[] data, int offset) => BitConverter.Int32BitsToSingle(ReadInt(data, offset));
    }
}
