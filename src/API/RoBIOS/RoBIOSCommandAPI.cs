/*
 * Translates RoBIOS control messages from a robot program's TCP connection into robot commands,
 * and writes their replies back to that same connection. Interpret reads the first payload byte as
 * an opcode and looks it up in a table that the static constructor fills from the nested
 * factories. The matching factory then builds the command; several factories first fetch the robot
 * component the command needs and return null when it is missing. Replies go out through
 * Server.WritePacket, either from callbacks attached to a command's result event or from the
 * Execute methods of the small commands defined here. Unknown and unsupported opcodes are logged
 * once through shared static sets, and Interpret's Outcome tells the caller whether to run the
 * command, drop it, or reject it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using EyeSim.Networking;
using System.Runtime.CompilerServices;
using EyeSim.Robots;
using EyeSim.Robots.Commands;
using EyeSim.Utils;
using EyeSim.Utils.Extensions;
using Logger = EyeSim.Logging.Logger;

namespace EyeSim.API.RoBIOS
{
    /// <summary>
    /// Holds only static state, so the opcode table, the factories and the reported-once sets are
    /// shared by every connection and every robot handled in this process.
    /// </summary>
    public static class RoBIOSCommandAPI
    {
        /// <summary>
        /// Maps an opcode character to the GetCommand method of the factory that claimed it. That
        /// factory receives the whole message and looks at payload[0] again to pick its own
        /// builder, so both tables must agree on the character.
        /// </summary>
        private static readonly Dictionary<char, Func<ControlMessage, IRobotCommand>> commandTypes = new Dictionary<char, Func<ControlMessage, IRobotCommand>>();
        /// <summary>
        /// Each factory is built once and shared. The order matters only when two factories list
        /// the same character, because the static constructor keeps the first registration; with
        /// the characters shown, no opcode is claimed twice.
        /// </summary>
        private static readonly List<IRoBIOSCommandFactory> commandFactories = new List<IRoBIOSCommandFactory>
        {
            new RoBIOSVWCommandFactory(),
            new RoBIOSMotorCommandFactory(),
            new RoBIOSPSDCommandFactory(),
            new RoBIOSLidarCommandFactory(),
            new RoBIOSCameraCommandFactory(),
            new RoBIOSServoCommandFactory(),
            new RoBIOSSimCommandFactory(),
            new RoBIOSRadioCommandFactory(),
            new RoBIOSLCDCommandFactory(),
            new RoBIOSKeyCommandFactory()
        };

        /// <summary>
        /// Contract between Interpret and a factory: CommandCharacters lists the opcodes it
        /// answers. GetCommand builds a command for one of them, or returns null when the robot
        /// lacks what the command needs, which Interpret turns into Ignore or Reject.
        /// </summary>
        private interface IRoBIOSCommandFactory
        {
            char[] CommandCharacters { get; }
            IRobotCommand GetCommand(ControlMessage message);
        }

        // ------------------------------------------------------------
        // Unsupported commands are tolerated: the robot program keeps
        // running. Each unsupported or unknown command is reported only
        // once per session so the log stays readable.
        // ------------------------------------------------------------

        // Known commands that the simulation does not model. They are
        // ignored with a one-time note; any other unknown command is
        // reported once as a warning.
        private static readonly Dictionary<char, string> IgnoredCommands = new Dictionary<char, string>
        {
            ['b']  = "AUBeep",
            ['M']  = "MOTORSpeed",
            ['d']  = "MOTORPID",
            ['E']  = "MOTORPIDOff",
        };

        /// <summary>
        /// Execute means run the returned command, Ignore means drop the message without a reply,
        /// and Reject means the opcode expects a reply the robot cannot give. The out command is
        /// non-null only together with Execute.
        /// </summary>
        public enum Outcome { Execute, Ignore, Reject }
        /// <summary>
        /// Opcodes without a registered factory that have already been logged. HashSet.Add returns
        /// false on a repeat, which is what suppresses further messages, and nothing shown clears
        /// the set.
        /// </summary>
        private static readonly HashSet<char> reportedOpcodes = new HashSet<char>();
        /// <summary>
        /// Pairs of robot id and opcode already warned about as unsupported. A message without a
        /// robot is keyed under id -1, so all such messages share one entry per opcode.
        /// </summary>
        private static readonly HashSet<(int, char)> reportedUnsupported = new HashSet<(int, char)>();

        // Opcodes whose caller waits for a reply. When the robot cannot
        // handle one of them, the command is rejected so the program gets
        // an error reply instead of waiting forever.
        private static readonly HashSet<char> ExpectsReply = new HashSet<char>(
            "1356IXZceifgjlpqrzLkKO");

        /// <summary>
        /// Builds commandTypes from commandFactories in list order. The ContainsKey check keeps the
        /// first factory's method for a character and skips later claims, instead of letting
        /// Dictionary.Add throw during type initialization.
        /// </summary>
        static RoBIOSCommandAPI()
        {
            foreach (var factory in commandFactories)
                foreach (char curChar in factory.CommandCharacters)
                    if (!commandTypes.ContainsKey(curChar))
                        commandTypes.Add(curChar, factory.GetCommand);
        }

        /// <summary>
        /// Example: a payload starting with 'e' for a robot without an IMotor component makes the
        /// motor factory return null. Because 'e' is in ExpectsReply, a warning is logged once for
        /// that robot and 'e', and Reject is returned. The same robot sending 'm' gets Ignore
        /// instead. A payload starting with 'b' finds no factory, logs the AUBeep note the first
        /// time, and returns Ignore.
        /// </summary>
        public static Outcome Interpret(ControlMessage controlMessage, out IRobotCommand command)
        {
            command = null;

            // An empty payload has no opcode to read, so it is dropped with Ignore rather than
            // failing on payload[0]. This check logs on every such message, unlike the once-only
            // reporting below.
            if (controlMessage.payload == null || controlMessage.payload.Length == 0)
            {
                Debug.LogError("[RoBIOS]: Received empty/null payload.");
                return Outcome.Ignore;
            }

            // The first byte is widened to a char, so only opcodes 0 to 255 can occur, and each
            // ASCII letter or digit maps to itself.
            char key = (char)controlMessage.payload[0];

            if (commandTypes.TryGetValue(key, out var curFunction))
            {
                // The factory also decodes the payload at this point, inside the builders and
                // command constructors, before the command is handed back.
                command = curFunction(controlMessage);

                if (command != null)
                    return Outcome.Execute;

                bool wantsReply = ExpectsReply.Contains(key);
                // The robot id is used only to key the once-per-robot warning; -1 stands for a
                // message without a robot.
                int robotId = controlMessage.robot != null ? controlMessage.robot.id : -1;

                // The command exists but this robot lacks the component for it;
                // report it once per robot and command.
                if (reportedUnsupported.Add((robotId, key)))
                    Logger.Warn($"Robot {robotId} ({controlMessage.robot?.name}) does not support command '{key}', " +
                              (wantsReply ? "the program gets an error reply." : "ignored.") + " Only reported once.");
                // Only opcodes in ExpectsReply are rejected. A missing component for an opcode
                // outside that set, such as 'm' or 's', just drops the message.
                return wantsReply ? Outcome.Reject : Outcome.Ignore;
            }

            // Unknown opcode: report it the first time it is seen, then ignore it.
            if (reportedOpcodes.Add(key))
            {
                // Both branches run only on the first sighting of the character, because
                // reportedOpcodes.Add has already recorded it. Later messages with the same opcode
                // fall straight through to Ignore.
                if (IgnoredCommands.TryGetValue(key, out var name))
                {
                    // Known, just not simulated -> note, keep running.
                    Debug.Log($"[RoBIOS] {name} is not simulated, ignored. Only reported once.");
                }
                else
                {
                    // The hex form shows the raw byte, which identifies non-printable opcodes; for
                    // example '#' is logged as 0x23.
                    Logger.Warn($"Unknown command '{key}' (0x{(int)key:X2}) ignored, the program keeps running. " +
                              "If the program now stops responding, this command needed a reply.");
                }
            }
            // Unknown opcodes never produce a command or a reply.
            return Outcome.Ignore;
        }

        /// <summary>
        /// Builds camera commands for a robot that has an ICamera component. For every opcode here,
        /// the camera index arrives 1-based in the 4-byte int at offset 1 and is shifted to
        /// 0-based.
        /// </summary>
        private class RoBIOSCameraCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<ICamera, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSCameraCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<ICamera, ControlMessage, IRobotCommand>>
                {
                    ['f'] = CAMGet,
                    ['g'] = CAMGetGray,
                    ['F'] = CAMSet,
                    ['G'] = CAMRelease,
                };
            }

            /// <summary>
            /// Returns null when the robot has no ICamera, which lets Interpret report the opcode
            /// as unsupported. Otherwise the opcode, already one of the four registered keys,
            /// selects the builder.
            /// </summary>
            public IRobotCommand GetCommand(ControlMessage message)
            {
                var cm = message.robot.GetComponent<ICamera>();
                if (cm != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](cm, message);
                }

                return null;
            }

            private IRobotCommand CAMGet(ICamera cm, ControlMessage message)
            {
                // Index example: a program asking for camera 1 sends 1, which becomes index 0
                // here.
                var cmd = new CamRobotGetCommand(cm, NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1);
                // The local function captures message, so the image bytes are written back to the
                // client that sent the request once the command raises OnResult. The Packet length
                // is taken from the result array.
                void WriteResult(byte[] result)
                {
                    var packet = new Packet(9, result.Length, result);
                    Server.WritePacket(message.tcpClient, packet);
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }

            private IRobotCommand CAMGetGray(ICamera cm, ControlMessage message)
            {
                // Same flow as CAMGet but built on the gray-image command; the reply is framed the
                // same way.
                var cmd = new CamRobotGetGrayCommand(cm, NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1);
                void WriteResult(byte[] result)
                {
                    var packet = new Packet(9, result.Length, result);
                    Server.WritePacket(message.tcpClient, packet);
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }

            /// <summary>
            /// Reads three ints at offsets 1, 5 and 9. Only the first is shifted to 0-based; the
            /// other two are passed on unchanged. No reply callback is wired up here.
            /// </summary>
            private IRobotCommand CAMSet(ICamera cm, ControlMessage message)
            {
                return new CamRobotSetCommand(cm,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1,
                    NetworkUtility.NetworkBytesToInt(message.payload, 5),
                    NetworkUtility.NetworkBytesToInt(message.payload, 9)
                );
            }

            /// <summary>
            /// Takes only the camera index and, like CAMSet, has no reply callback.
            /// </summary>
            private IRobotCommand CAMRelease(ICamera cm, ControlMessage message)
            {
                return new CamRobotReleaseCommand(cm,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1
                );
            }
        }

        // Keyboard: KEYRead consumes the pending key mask, KEYStatus only polls it.
        private class RoBIOSKeyCommandFactory : IRoBIOSCommandFactory
        {
            /// <summary>
            /// Both 'K' and 'k' map to the same consuming read, so either opcode clears the pending
            /// mask.
            /// </summary>
            private readonly Dictionary<char, Func<ControlMessage, IRobotCommand>> map;

            public char[] CommandCharacters => map.Keys.ToArray();

            public RoBIOSKeyCommandFactory()
            {
                map = new Dictionary<char, Func<ControlMessage, IRobotCommand>>
                {
                    ['K'] = KEYRead,
                    ['k'] = KEYRead,
                    ['O'] = KEYStatus,
                };
            }

            /// <summary>
            /// No component lookup takes place, so this factory never returns null and key opcodes
            /// are never reported as unsupported.
            /// </summary>
            public IRobotCommand GetCommand(ControlMessage message)
                => map[(char)message.payload[0]](message);

            private IRobotCommand KEYRead(ControlMessage message)
                => new KEYReadCommand(message);

            private IRobotCommand KEYStatus(ControlMessage message)
                => new KEYStatusCommand(message);

            // Consuming read: replies with the pending key mask (0 = none)
            // and clears it.
            private class KEYReadCommand : BaseRobotCommand
            {
                /// <summary>
                /// The robot and client are captured when the message is decoded, so Execute
                /// answers the connection that asked, whenever it runs.
                /// </summary>
                private readonly Robot robot;
                private readonly TcpClient client;
                public override string Name => "KEYRead";
                public KEYReadCommand(ControlMessage msg) { robot = msg.robot; client = msg.tcpClient; }

                public override void Execute()
                {
                    base.Execute();
                    // Without a robot the reply is 0, the same as when no key is pending.
                    int mask = 0;
                    if (robot != null)
                    {
                        // Example: a PendingKeyMask of 4 is replied as 4 and reset to 0, so a
                        // second KEYRead right after it replies 0. The reset is skipped when
                        // nothing is pending.
                        mask = robot.PendingKeyMask;
                        if (mask != 0) robot.PendingKeyMask = 0;   // consume
                    }
                    // A failed write is swallowed, so Complete(true) is still reached either way.
                    try
                    {
                        byte[] reply = NetworkUtility.IntToNetworkBytes(mask);
                        Server.WritePacket(client, new Packet(9, reply.Length, reply));
                    }
                    catch { }
                    Complete(true);
                }
            }

            // Non-destructive poll: 1 if a key is pending (undelivered), else 0.
            private class KEYStatusCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly TcpClient client;
                public override string Name => "KEYStatus";
                public KEYStatusCommand(ControlMessage msg) { robot = msg.robot; client = msg.tcpClient; }

                public override void Execute()
                {
                    base.Execute();
                    // Reads PendingKeyMask without changing it, and any non-zero mask collapses to
                    // 1. So a mask of 4 replies 1, and a following KEYRead still returns 4.
                    int has = (robot != null && robot.PendingKeyMask != 0) ? 1 : 0;
                    try
                    {
                        byte[] reply = NetworkUtility.IntToNetworkBytes(has);
                        Server.WritePacket(client, new Packet(9, reply.Length, reply));
                    }
                    catch { }
                    Complete(true);
                }
            }
        }

        private class RoBIOSLCDCommandFactory : IRoBIOSCommandFactory
        {
            /// <summary>
            /// Every LCD opcode is built without checking for a component, so this factory never
            /// returns null. The display is located only when the command executes, through GetLCD.
            /// </summary>
            private readonly Dictionary<char, Func<ControlMessage, IRobotCommand>> map;

            public char[] CommandCharacters => map.Keys.ToArray();

            public RoBIOSLCDCommandFactory()
            {
                map = new Dictionary<char, Func<ControlMessage, IRobotCommand>>
                {
                    ['U'] = LCDPrintf,   // LCDPrintf
                    ['V'] = LCDClear,   // LCDClear
                    ['P'] = LCDPixel,   // LCDSetPixel
                    ['D'] = LCDSetPos,   // LCDSetPos
                    ['A'] = LCDArea,     // LCDArea
                    ['t'] = LCDSetColor, // LCDSetColor
                    ['n'] = LCDLine,     // LCDLine
                    ['o'] = LCDCircle,   // LCDCircle
                    ['B'] = LCDMenu,        // LCDMenu
                    ['H'] = LCDMenuI,        // LCDMenuI
                    ['w'] = LCDImage, // LCDImage
                    ['T'] = LCDSetFontSize, // LCDSetFontSize
                    ['N'] = LCDSetFont,    // LCDSetFont
                };
            }

            public IRobotCommand GetCommand(ControlMessage message)
                => map[(char)message.payload[0]](message);

            // Finds the LCD to draw on: the shared canvas when there is no robot,
            // nothing if the user closed the robot's LCD, otherwise the robot's
            // own LCD, spawned on first use.
            private static LCDCanvasTest GetLCD(Robot robot)
            {
                if (robot == null) return LCDCanvasTest.Instance;   // single-run fallback
                if (robot.LCD == null)
                {
                    // Returning null here turns every drawing command below into a no-op through
                    // its ?. call, while the command still completes with success.
                    if (robot.LCDClosedByUser) return null;        // cannot rebuild
                    // The spawned display is stored on the robot, so it is created once and reused
                    // by later commands for as long as robot.LCD stays set.
                    robot.LCD = LCDCanvasTest.SpawnForRobot(robot);
                }
                return robot.LCD;
            }

            /// <summary>
            /// Each builder only wraps the message; all payload decoding happens in the command
            /// constructors below.
            /// </summary>
            private IRobotCommand LCDPrintf(ControlMessage message)
                => new LCDPrintfCommand(message);
            private IRobotCommand LCDClear(ControlMessage message)
                => new LCDClearCommand(message);
            private IRobotCommand LCDMenu(ControlMessage message)
                => new LCDMenuCommand(message);
            private IRobotCommand LCDMenuI(ControlMessage m) => new LCDMenuICommand(m);
            private IRobotCommand LCDPixel(ControlMessage m)     => new LCDPixelCommand(m);
            private IRobotCommand LCDSetPos(ControlMessage m)    => new LCDSetPosCommand(m);
            private IRobotCommand LCDSetColor(ControlMessage m)  => new LCDSetColorCommand(m);
            private IRobotCommand LCDLine(ControlMessage m)      => new LCDLineCommand(m);
            private IRobotCommand LCDCircle(ControlMessage m)    => new LCDCircleCommand(m);
            private IRobotCommand LCDArea(ControlMessage m)      => new LCDAreaCommand(m);
            private IRobotCommand LCDImage(ControlMessage m)     => new LCDImageCommand(m);
            private IRobotCommand LCDSetFontSize(ControlMessage m)=> new LCDSetFontSizeCommand(m);
            private IRobotCommand LCDSetFont(ControlMessage m)   => new LCDSetFontCommand(m);

            // LCDSetColor -> SetTextColor(fg,bg).
            private class LCDSetColorCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly int fg, bg;
                public override string Name => "LCDSetColor";
                public LCDSetColorCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    // A payload shorter than 9 bytes leaves fg and bg at 0, and Execute still
                    // applies that pair.
                    if (p.Length < 9) return;
                    // Each colour is a big-endian 32-bit value: bytes 00 FF 00 00 give 0x00FF0000.
                    // A top byte of 0x80 or more makes the int negative, but the bits are passed
                    // on unchanged.
                    fg = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
                    bg = (p[5] << 24) | (p[6] << 16) | (p[7] << 8) | p[8];
                }
                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.SetTextColor(fg, bg);
                    Complete(true);
                }
            }

            // LCDImage -> raw RGB888 pixels, drawn with DrawImageRGB.
            private class LCDImageCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int x, y, width, height;
                private readonly byte[] rgbData; // width*height*3, R,G,B
                public override string Name => "LCDImage";
                public LCDImageCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    // The header is the opcode plus four big-endian int32 values, 17 bytes in all.
                    // Anything shorter leaves rgbData null, and Execute then draws nothing.
                    if (p.Length < 17) return;
                    x      = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
                    y      = (p[5] << 24) | (p[6] << 16) | (p[7] << 8) | p[8];
                    width  = (p[9] << 24) | (p[10] << 16) | (p[11] << 8) | p[12];
                    height = (p[13] << 24) | (p[14] << 16) | (p[15] << 8) | p[16];
                    // Example: a 2 by 2 image needs 12 pixel bytes, so the payload must be at
                    // least 29 bytes long.
                    int need = width * height * 3;
                    // When the pixel data is shorter than width*height*3, the whole image is
                    // dropped rather than drawn in part. A longer payload has its extra bytes
                    // ignored.
                    if (p.Length >= 17 + need) { rgbData = new byte[need]; Array.Copy(p, 17, rgbData, 0, need); }
                }
                public override void Execute()
                {
                    base.Execute();
                    // The command completes with success even when nothing is drawn, whether
                    // because the data was short or because the LCD is closed.
                    if (rgbData != null) GetLCD(robot)?.DrawImageRGB(x, y, width, height, rgbData);
                    Complete(true);
                }
            }

            // LCDMenuI -> per-slot button label/colours.
            // Packet: opCode +pos(1) +fg(4)+bg(4) +len(4)+label.
            private class LCDMenuICommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int pos, fg, bg;
                private readonly string label;
                public override string Name => "LCDMenuI";
                public LCDMenuICommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    int o = 1;                 // payload already includes opCode
                    // The fixed part is 14 bytes: the opcode, a one-byte slot, two colours and the
                    // label length. The label text therefore starts at offset 14.
                    if (p.Length < 1 + 1 + 4 + 4 + 4) return;
                    // The slot is a single unsigned byte, 0 to 255, and is handed to SetMenuI as
                    // read.
                    pos = p[o++];
                    fg  = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                    bg  = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                    // BitConverter reads in host order and NetworkToHostOrder swaps the bytes
                    // back. On a little-endian host this yields the big-endian length the client
                    // sent.
                    int len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(p, o)); o += 4;
                    // The length is bounded by the bytes left. A declared 10 with 3 bytes
                    // remaining reads 3, and a negative length becomes 0, giving an empty label.
                    len = Mathf.Clamp(len, 0, p.Length - o);
                    label = len > 0 ? Encoding.UTF8.GetString(p, o, len) : "";
                }
                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.SetMenuI(pos, label, fg, bg);
                    Complete(true);
                }
            }

            // LCDLine -> DrawLine, width/style ignored.
            private class LCDLineCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int x1, y1, x2, y2, rgb;
                public override string Name => "LCDLine";
                public LCDLineCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    int o = 1;                 // payload already includes opCode
                    // Needs 13 bytes: the opcode, four 16-bit coordinates and a 32-bit colour. A
                    // shorter payload draws a line from 0,0 to 0,0 in colour 0.
                    if (p.Length < 1+2+2+2+2+4) return;
                    // Coordinates are unsigned 16-bit values, 0 to 65535, because there is no sign
                    // extension; bytes 01 2C give 300.
                    x1  = (p[o++] << 8) | p[o++];
                    y1  = (p[o++] << 8) | p[o++];
                    x2  = (p[o++] << 8) | p[o++];
                    y2  = (p[o++] << 8) | p[o++];
                    rgb = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                }
                public override void Execute() { base.Execute(); GetLCD(robot)?.DrawLine(x1, y1, x2, y2, rgb); Complete(true); }
            }

            // LCDCircle -> DrawCircle(size = diameter), width dropped.
            private class LCDCircleCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int x1, y1, size, fill, rgb;
                public override string Name => "LCDCircle";
                public LCDCircleCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    int o = 1;                 // payload already includes opCode
                    // Needs 12 bytes: x, y and size as 16-bit values, one fill byte and a 32-bit
                    // colour.
                    if (p.Length < 1+2+2+2+1+4) return;
                    x1   = (p[o++] << 8) | p[o++];
                    y1   = (p[o++] << 8) | p[o++];
                    size = (p[o++] << 8) | p[o++];
                    // Only a fill byte of exactly 1 asks for a filled circle; 0 or any other value
                    // draws the outline.
                    fill = p[o++];
                    rgb  = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                }
                public override void Execute()
                {
                    base.Execute(); GetLCD(robot)?.DrawCircle(x1, y1, size, rgb, fill == 1); Complete(true);
                }
            }

            // LCDSetPos -> SetCursor(row, col).
            private class LCDSetPosCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly int row, col;
                public override string Name => "LCDSetPos";
                public LCDSetPosCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    // The payload length picks the format. Five or more bytes read two 16-bit
                    // values, 3 or 4 bytes read two single bytes, and anything shorter leaves row
                    // and col at 0. Example: 00 02 00 05 gives row 2, col 5.
                    if (p.Length >= 5) { row = (p[1] << 8) | p[2]; col = (p[3] << 8) | p[4]; }   // 16-bit row/col
                    else if (p.Length >= 3) { row = p[1]; col = p[2]; }                           // 8-bit row/col
                }
                public override void Execute() { base.Execute(); GetLCD(robot)?.SetCursor(row, col); Complete(true); }
            }

            // LCDArea -> DrawRect, width dropped.
            private class LCDAreaCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int x1, y1, x2, y2, fill, rgb;
                public override string Name => "LCDArea";
                public LCDAreaCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    int o = 1;                 // payload already includes opCode
                    // Needs 14 bytes: two corners as 16-bit pairs, a fill byte and a 32-bit
                    // colour. Fill works as in LCDCircle, with 1 meaning filled.
                    if (p.Length < 1+2+2+2+2+1+4) return;
                    x1   = (p[o++] << 8) | p[o++];
                    y1   = (p[o++] << 8) | p[o++];
                    x2   = (p[o++] << 8) | p[o++];
                    y2   = (p[o++] << 8) | p[o++];
                    fill = p[o++];
                    rgb  = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                }
                public override void Execute() { base.Execute(); GetLCD(robot)?.DrawRect(x1, y1, x2, y2, rgb, fill == 1); Complete(true); }
            }

            // LCDSetPixel plot.
            private class LCDPixelCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int x, y, rgb;
                public override string Name => "LCDPixel";
                public LCDPixelCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    int o = 1;                 // payload already includes opCode
                    // Needs 9 bytes; with fewer, the pixel at 0,0 is set to colour 0.
                    if (p.Length < 1 + 2 + 2 + 4) return;
                    x = (p[o++] << 8) | p[o++];
                    y = (p[o++] << 8) | p[o++];
                    rgb = (p[o++] << 24) | (p[o++] << 16) | (p[o++] << 8) | p[o++];
                }
                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.SetPixel(x, y, rgb);
                    Complete(true);
                }
            }

            // LCDPrintf: int32 length followed by UTF-8 text.
            private class LCDPrintfCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly string text;
                public override string Name => "LCDPrintf";
                public LCDPrintfCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    // The text length is the big-endian int32 right after the opcode, and the text
                    // itself starts at offset 5.
                    int len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(msg.payload, 1));
                    // The length is clamped to what follows the header. A declared 50 with 12
                    // bytes of text reads 12, and a negative length reads nothing.
                    len = Mathf.Clamp(len, 0, msg.payload.Length - 5);
                    text = Encoding.UTF8.GetString(msg.payload, 5, len);
                }
                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.Print(text);
                    Complete(true);
                }
            }

            /// <summary>
            /// Clears the robot's LCD; no payload beyond the opcode is read.
            /// </summary>
            private class LCDClearCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                public override string Name => "LCDClear";
                public LCDClearCommand(ControlMessage msg) { robot = msg.robot; }
                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.Clear(true);
                    Complete(true);
                }
            }

            // LCDSetFontSize -> SetFontSize(px).
            private class LCDSetFontSizeCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly int size;   // pixels
                public override string Name => "LCDSetFontSize";

                public LCDSetFontSizeCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    // Without the four size bytes the size stays 0, and SetFontSize(0) is still
                    // called.
                    if (p.Length < 1 + 4) return;       // opCode + int32
                    size = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
                }

                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.SetFontSize(size);
                    Complete(true);
                }
            }

            // LCDSetFont: font family (unknown values fall back to HELVETICA)
            // and bold variation.
            private class LCDSetFontCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly int font, variation;
                public override string Name => "LCDSetFont";
                public LCDSetFontCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    byte[] p = msg.payload;
                    // Needs 9 bytes. A shorter payload leaves font and variation at 0, which
                    // Execute turns into HELVETICA, not bold.
                    if (p.Length < 1 + 4 + 4) return;
                    font      = (p[1] << 24) | (p[2] << 16) | (p[3] << 8) | p[4];
                    variation = (p[5] << 24) | (p[6] << 16) | (p[7] << 8) | p[8];
                }
                public override void Execute()
                {
                    base.Execute();
                    var lcd = GetLCD(robot);
                    // A closed LCD ends the command early, still with success, matching the other
                    // LCD commands.
                    if (lcd == null) { Complete(true); return; }
                    string[] names = { "HELVETICA", "TIMES", "COURIER" };
                    // Font index 0, 1 or 2 picks the family in that order. For example, 1 gives
                    // TIMES, while 7 or -1 give HELVETICA.
                    string fam = (font >= 0 && font < names.Length) ? names[font] : "HELVETICA";
                    lcd.SetFontName(fam);
                    // Only a variation of exactly 1 turns bold on. Any other value turns it off,
                    // so a later call can undo bold.
                    lcd.SetFontBold(variation == 1);     // BOLD on or off
                    Complete(true);
                }
            }


            private class LCDMenuCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                /// <summary>
                /// There are always four slots, and each is assigned in the constructor loop. Slots
                /// the payload does not cover become empty strings, never null, so SetMenu always
                /// receives four strings.
                /// </summary>
                private readonly string[] labels = new string[4];
                public override string Name => "LCDMenu";

                public LCDMenuCommand(ControlMessage msg)
                {
                    robot = msg.robot;
                    // payload = [opCode][len1][label1][len2][label2]...(4,int32 label length)
                    int offset = 1;
                    // Walks four length-prefixed labels in order, moving offset past each length
                    // and its text. Example: the opcode, then 00 00 00 02, 'O', 'K', and nothing
                    // more gives the labels "OK", "", "", "".
                    for (int i = 0; i < 4; i++)
                    {
                        int len = 0;
                        // When fewer than four bytes remain for a length, the length is taken as 0
                        // and offset is not advanced, so every remaining label becomes empty.
                        if (offset + 4 <= msg.payload.Length)
                        { len = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(msg.payload, offset)); offset += 4; }
                        if (len < 0) len = 0;
                        // A length that runs past the payload end is cut to the bytes left, so a
                        // truncated label keeps the part that arrived.
                        if (offset + len > msg.payload.Length) len = Mathf.Max(0, msg.payload.Length - offset);
                        labels[i] = len > 0 ? Encoding.UTF8.GetString(msg.payload, offset, len) : "";
                        offset += len;
                    }
                }

                public override void Execute()
                {
                    base.Execute();
                    GetLCD(robot)?.SetMenu(labels[0], labels[1], labels[2], labels[3]);
                    Complete(true);
                }
            }
        }

        // LIDAR: a robot without a lidar answers LIDARGet with an empty
        // (9999) scan; LIDARSet adds a lidar on demand.
        private class RoBIOSLidarCommandFactory : IRoBIOSCommandFactory
        {
            /// <summary>
            /// 'l' is answered by LidarGetCommand and 'j' by LidarSetCommand. As in the LCD
            /// factory, nothing is looked up here, so a robot without a lidar is handled at
            /// execution time instead of being reported as unsupported.
            /// </summary>
            private readonly Dictionary<char, Func<ControlMessage, IRobotCommand>> map =
                new Dictionary<char, Func<ControlMessage, IRobotCommand>>
                {
                    ['l'] = msg => new LidarGetCommand(msg),
                    ['j'] = msg => new LidarSetCommand(msg),
                };

            public char[] CommandCharacters => map.Keys.ToArray();

            public IRobotCommand GetCommand(ControlMessage message)
                => map[(char)message.payload[0]](message);

            // Each client receives as many points per LIDARGet as it asked
            // for with its last LIDARSet.
            private const int DefaultClientPoints = 360;
            /// <summary>
            /// Keyed weakly by connection: the stored count lives as long as the TcpClient object,
            /// and the entry goes away once that object is collected, without explicit removal.
            /// </summary>
            private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<TcpClient, StrongBoxInt> clientPoints =
                new System.Runtime.CompilerServices.ConditionalWeakTable<TcpClient, StrongBoxInt>();
            /// <summary>
            /// Mutable holder for the count, because ConditionalWeakTable values must be reference
            /// types, and a later LIDARSet overwrites Value in place.
            /// </summary>
            private sealed class StrongBoxInt { public int Value; }

            /// <summary>
            /// Number of scan points the client expects; 360 when it never sent LIDARSet.
            /// </summary>
            private static int ExpectedPoints(TcpClient client)
                => (client != null && clientPoints.TryGetValue(client, out var p) && p.Value > 0)
                    ? p.Value : DefaultClientPoints;

            /// <summary>
            /// Ignores a null client and any count outside 1 to int.MaxValue/4, which is 536870911,
            /// so expected*4 in LidarGetCommand cannot overflow. An ignored request leaves any
            /// earlier count in place.
            /// </summary>
            private static void SetExpectedPoints(TcpClient client, int points)
            {
                // Each reading is 4 bytes and the reply length is an int32.
                if (client == null || points <= 0 || points > int.MaxValue / 4) return;
                // GetOrCreateValue adds a box on the first LIDARSet from this client and reuses it
                // afterwards.
                clientPoints.GetOrCreateValue(client).Value = points;
            }

            /// <summary>
            /// Nearest-index resample of a scan to the given number of points.
            /// </summary>
            private static int[] Resample(int[] scan, int count)
            {
                // A scan already of the requested size, or an empty one, is returned as the same
                // array. An empty scan therefore yields zero readings, whatever count was asked
                // for.
                if (scan.Length == count || scan.Length == 0) return scan;
                var outp = new int[count];
                for (int k = 0; k < count; k++)
                    outp[k] = scan[Mathf.Min(scan.Length - 1, (int)((long)k * scan.Length / count))];
                return outp;
            }

            /// <summary>
            /// Returns the robot's lidar, adding one at the robot's origin if it has none.
            /// </summary>
            private static LidarController GetOrCreateLidar(Robot robot)
            {
                if (robot == null) return null;
                // The true argument includes inactive children, so a disabled lidar counts as
                // present and no second one is added.
                var existing = robot.GetComponentInChildren<LidarController>(true);
                if (existing != null) return existing;
                // The new lidar is attached without keeping its world position, then placed at the
                // robot's origin with no rotation and on the robot's layer.
                var go = new GameObject("Lidar (auto)");
                go.transform.SetParent(robot.transform, false);
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.layer = robot.gameObject.layer;
                Debug.Log($"[LIDAR] Robot {robot.name} declared no lidar — created one on LIDARSet.");
                return go.AddComponent<LidarController>();
            }

            // Answers a LIDARGet with the resampled scan, or an empty 9999 scan without a lidar.
            class LidarGetCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly TcpClient client;
                public override string Name => "LIDARGet";
                public LidarGetCommand(ControlMessage msg) { robot = msg.robot; client = msg.tcpClient; }

                public override void Execute()
                {
                    base.Execute();
                    // The lidar is looked up on every request, so one added later by LIDARSet is
                    // found by the next LIDARGet.
                    var lidar = robot != null ? robot.GetComponentInChildren<LidarController>(true) : null;
                    if (lidar == null)
                    {
                        // The client blocks on the reply, so answer with an empty scan.
                        Debug.Log($"[LIDAR] Robot {robot?.name} has no lidar — returning empty (9999) scan.");
                        // Example: a client that never sent LIDARSet gets 360 readings of 9999, a
                        // 1440-byte payload. After a LIDARSet asking for 90 points, it gets 90
                        // readings, or 360 bytes.
                        int expected = ExpectedPoints(client);
                        var emptyScan = new byte[expected * 4];
                        var emptyReading = NetworkUtility.IntToNetworkBytes(9999);
                        for (int i = 0; i < expected; i++) Buffer.BlockCopy(emptyReading, 0, emptyScan, i * 4, 4);
                        try { Server.WritePacket(client, new Packet(9, emptyScan.Length, emptyScan)); }
                        catch { }   // client gone
                        // Complete(false) marks the command as failed, even though the client has
                        // already been answered.
                        Complete(false);
                        return;
                    }

                    // Resample to the point count this client asked for.
                    var reading = Resample(lidar.LidarScan(), ExpectedPoints(client));
                    // Each reading becomes a 4-byte network-order int, so the payload length is
                    // four times the resampled count.
                    var buffer = new byte[reading.Length * 4];
                    for (int i = 0; i < reading.Length; i++)
                    {
                        var value = NetworkUtility.IntToNetworkBytes(reading[i]);
                        Buffer.BlockCopy(value, 0, buffer, i * 4, 4);
                    }
                    // A write failure here is swallowed as well, and the command still completes
                    // with success.
                    try { Server.WritePacket(client, new Packet(9, buffer.Length, buffer)); }
                    catch { }
                    Complete(true);
                }
            }

            class LidarSetCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly TcpClient client;
                private readonly int angRange, tilt, points;
                public override string Name => "LIDARSet";
                public LidarSetCommand(ControlMessage msg)
                {
                    robot = msg.robot; client = msg.tcpClient;
                    // The wire order is angular range, tilt, points at offsets 1, 5 and 9.
                    // ConfigureLidar takes range, points, tilt, so Execute passes them in a
                    // different order.
                    angRange = NetworkUtility.NetworkBytesToInt(msg.payload, 1);
                    tilt = NetworkUtility.NetworkBytesToInt(msg.payload, 5);
                    points = NetworkUtility.NetworkBytesToInt(msg.payload, 9);
                }

                public override void Execute()
                {
                    base.Execute();
                    GetOrCreateLidar(robot)?.ConfigureLidar(angRange, points, tilt);   // scan now matches this LIDARSet request
                    SetExpectedPoints(client, points);                                 // this client's next LIDARGet replies carry this many readings
                    // The single byte 1 acknowledges the request. It is sent even when no lidar
                    // could be created because the message had no robot.
                    try { Server.WritePacket(client, new Packet(9, 1, new byte[] { 1 })); }
                    catch { }
                    Complete(true);
                }
            }


        }

        /// <summary>
        /// Builds motor commands for robots with an IMotor component. Without one, GetCommand
        /// returns null and Interpret handles the opcode as unsupported.
        /// </summary>
        private class RoBIOSMotorCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<IMotor, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSMotorCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<IMotor, ControlMessage, IRobotCommand>>
                {
                    ['m'] = MOTORDrive,
                    ['e'] = ENCODERRead,
                };
            }

            public IRobotCommand GetCommand(ControlMessage message)
            {
                var motor = message.robot.GetComponent<IMotor>();
                if (motor != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](motor, message);
                }

                return null;
            }

            /// <summary>
            /// Motor numbers arrive 1-based in the int at offset 1 and become 0-based; the int at
            /// offset 5 is passed on as is. No reply is attached.
            /// </summary>
            public static MotorCommand MOTORDrive(IMotor motor, ControlMessage message)
            {
                return new MotorDriveCommand(motor,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1,
                    NetworkUtility.NetworkBytesToInt(message.payload, 5)
                );
            }

            /// <summary>
            /// Takes the 1-based motor number and hands the TCP client to EncoderReadCommand, which
            /// therefore writes its own reply. Because 'e' is in ExpectsReply, a robot without
            /// motors gets Reject.
            /// </summary>
            public static MotorCommand ENCODERRead(IMotor motor, ControlMessage message)
            {
                return new EncoderReadCommand(motor,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1,
                    message.tcpClient
                );
            }
        }

        private class RoBIOSPSDCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<IProximity, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSPSDCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<IProximity, ControlMessage, IRobotCommand>>
                {
                    ['p'] = PSDGet,
                };
            }

            public IRobotCommand GetCommand(ControlMessage message)
            {
                // A missing IProximity component yields null, and since 'p' expects a reply,
                // Interpret then rejects it.
                var px = message.robot.GetComponent<IProximity>();
                if (px != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](px, message);
                }

                return null;
            }

            // PSDGet: the sensor measures in metres, the reply is in millimetres.
            private PSDGetCommand PSDGet(IProximity px, ControlMessage message)
            {
                // Unlike the camera and motor numbers, the sensor number is passed through without
                // subtracting 1.
                var cmd = new PSDGetCommand(px, NetworkUtility.NetworkBytesToInt(message.payload, 1));
                void WriteResult(float result)
                {
                    // Example: a reading of 0.25 m is sent as the float 250; the payload is a
                    // 4-byte network-order float.
                    var packet = new Packet(9, 4, NetworkUtility.FloatToNetworkBytes(result * 1000));
                    Server.WritePacket(message.tcpClient, packet);
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }
        }

        /// <summary>
        /// Every radio opcode needs an IRadio component on the robot, even RADIOGetID and
        /// RADIOStatus, which do not use it. Without one, all five opcodes yield null.
        /// </summary>
        public class RoBIOSRadioCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<IRadio, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSRadioCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<IRadio, ControlMessage, IRobotCommand>>
                {
                    ['r'] = RADIOReceive,
                    ['R'] = RADIOSend,
                    ['i'] = RADIOGetID,
                    ['c'] = RADIOCheck,
                    ['I'] = RADIOStatus,
                };
            }

            public IRobotCommand GetCommand(ControlMessage message)
            {
                var radio = message.robot.GetComponent<IRadio>();
                if (radio != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](radio, message);
                }

                return null;
            }

            /// <summary>
            /// The receive reply is the sender id as a 4-byte int followed by the raw message
            /// bytes. It is written to the requesting client once the command produces a message.
            /// </summary>
            public RadioReceiveCommand RADIOReceive(IRadio radio, ControlMessage message)
            {
                var cmd = new RadioReceiveCommand(radio);
                void WriteResult(RadioMessage result)
                {
                    var networkData = new List<byte>();
                    networkData.AddRange(NetworkUtility.IntToNetworkBytes(result.senderId));
                    networkData.AddRange(result.data);
                    Server.WritePacket(message.tcpClient, new Packet(9, networkData.Count, networkData.ToArray()));
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }

            public RadioSendCommand RADIOSend(IRadio radio, ControlMessage message)
            {
                // The int at offset 1 and every byte from offset 5 to the end of the payload are
                // handed to the send command, together with the radio and the sending robot.
                return new RadioSendCommand(
                    radio,
                    message.robot,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1),
                    message.payload.Slice(5).ToArray()
                );
            }

            public IRobotCommand RADIOGetID(IRadio radio, ControlMessage message)
            {
                return new RADIOGetIDCommand(message.robot, message.tcpClient);
            }

            public IRobotCommand RADIOCheck(IRadio radio, ControlMessage message)
            {
                return new RADIOCheckCommand(message.robot, radio, message.tcpClient);
            }

            public IRobotCommand RADIOStatus(IRadio radio, ControlMessage message)
            {
                return new RADIOStatusCommand(message.robot, message.tcpClient);
            }

            // RADIOGetID: replies with this robot's id.
            private class RADIOGetIDCommand : BaseRobotCommand
            {
                private readonly Robot robot;
                private readonly TcpClient client;
                public override string Name => "RADIOGetID";
                public RADIOGetIDCommand(Robot robot, TcpClient client) { this.robot = robot; this.client = client; }
                public override void Execute()
                {
                    base.Execute();
                    // The id comes from the robot on the message, not from the radio component.
                    var reply = NetworkUtility.IntToNetworkBytes(robot.id);
                    Server.WritePacket(client, new Packet(9, reply.Length, reply));
                    Complete(true);
                }
            }

            // RADIOCheck: number of queued messages.
            // RADIOStatus: number of robots followed by their ids.
            private class RADIOCheckCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly IRadio radio; private readonly TcpClient client;
                public override string Name => "RADIOCheck";
                public RADIOCheckCommand(Robot robot, IRadio radio, TcpClient client) { this.robot = robot; this.radio = radio; this.client = client; }
                public override void Execute()
                {
                    base.Execute();
                    // Only a RadioController exposes a queue here; any other IRadio implementation
                    // reports 0 pending messages.
                    int pending = (radio is RadioController rc) ? rc.messageQueue.Count : 0;
                    var reply = NetworkUtility.IntToNetworkBytes(pending);
                    Server.WritePacket(client, new Packet(9, reply.Length, reply));
                    Complete(true);
                }
            }

            private class RADIOStatusCommand : BaseRobotCommand
            {
                private readonly Robot robot; private readonly TcpClient client;
                public override string Name => "RADIOStatus";
                public RADIOStatusCommand(Robot robot, TcpClient client) { this.robot = robot; this.client = client; }
                public override void Execute()
                {
                    base.Execute();
                    // Lists every robot the ObjectManager returns, the requester included.
                    // Example: robots 1 and 3 give a 12-byte reply of 2, 1, 3.
                    var robots = Singleton<ObjectManager>.Instance.GetAllRobots();
                    var reply = new List<byte>();
                    reply.AddRange(NetworkUtility.IntToNetworkBytes(robots.Count));
                    foreach (var r in robots) reply.AddRange(NetworkUtility.IntToNetworkBytes(r.id));
                    Server.WritePacket(client, new Packet(9, reply.Count, reply.ToArray()));
                    Complete(true);
                }
            }
        }

        // Servos
        public class RoBIOSServoCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<IServo, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSServoCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<IServo, ControlMessage, IRobotCommand>>
                {
                    ['s'] = SERVOSet,
                    ['S'] = SERVORange,
                };
            }

            public IRobotCommand GetCommand(ControlMessage message)
            {
                // Returns null without an IServo. Neither servo opcode is in ExpectsReply, so a
                // robot without servos has them ignored.
                var servo = message.robot.GetComponent<IServo>();
                if (servo != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](servo, message);
                }

                return null;
            }

            private ServoSetPositionCommand SERVOSet(IServo servo, ControlMessage message)
            {
                // Servo channels arrive 1-based, like the motors above.
                return new ServoSetPositionCommand(servo,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1,
                    NetworkUtility.NetworkBytesToInt(message.payload, 5)
                );
            }

            /// <summary>
            /// The channel is 1-based, as in SERVOSet; the ints at offsets 5 and 9 go to
            /// ServoSetRangeCommand unchanged.
            /// </summary>
            private ServoSetRangeCommand SERVORange(IServo servo, ControlMessage message)
            {
                return new ServoSetRangeCommand(servo,
                    NetworkUtility.NetworkBytesToInt(message.payload, 1) - 1,
                    NetworkUtility.NetworkBytesToInt(message.payload, 5),
                    NetworkUtility.NetworkBytesToInt(message.payload, 9)
                );
            }
        }

        // SIM get/set
        public class RoBIOSSimCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSSimCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<ControlMessage, IRobotCommand>>
                {
                    ['1'] = SIMGetRobot,
                    ['2'] = SIMSetRobot,
                    ['3'] = SIMGetObject,
                    ['4'] = SIMSetObject,
                    ['5'] = SIMGetRobotCount,
                    ['6'] = SIMGetObjectCount,
                };
            }

            /// <summary>
            /// No component lookup takes place, so SIM opcodes are never reported as unsupported. A
            /// failure shows up only through a command's OnFailed event.
            /// </summary>
            public IRobotCommand GetCommand(ControlMessage message)
            {
                char command = (char)message.payload[0];
                return CommandFunctions[command](message);
            }

            private SimGetRobotPositionCommand SIMGetRobot(ControlMessage message)
            {
                // The id at offset 1 is passed unchanged, together with the requesting robot. On
                // success the pose goes back as a 24-byte packet.
                var cmd = new SimGetRobotPositionCommand(message.robot, NetworkUtility.NetworkBytesToInt(message.payload, 1));
                void WriteResult(Pose pose)
                {
                    Server.WritePacket(message.tcpClient, new Packet(9, 24, NetworkUtility.PoseToNetworkBytes(pose)));
                }

                // Registering this handler gives the waiting client an answer on failure: a failed
                // lookup is answered with Packet.InvalidCommand rather than nothing.
                void WriteFailed()
                {
                    Server.WritePacket(message.tcpClient, Packet.InvalidCommand);
                }

                cmd.OnResult += WriteResult;
                cmd.OnFailed += WriteFailed;
                return cmd;
            }

            private SimSetRobotPositionCommand SIMSetRobot(ControlMessage message)
            {
                // Reads an id at offset 1 and a pose from offset 5 onward; no reply callback is
                // attached.
                return new SimSetRobotPositionCommand(message.robot, NetworkUtility.NetworkBytesToInt(message.payload, 1), NetworkUtility.NetworkBytesToPose(message.payload, 5));
            }

            private SimGetObjectPositionCommand SIMGetObject(ControlMessage message)
            {
                var cmd = new SimGetObjectPositionCommand(message.robot, NetworkUtility.NetworkBytesToInt(message.payload, 1));
                void WriteResult(Pose pose)
                {
                    Server.WritePacket(message.tcpClient, new Packet(9, 24, NetworkUtility.PoseToNetworkBytes(pose)));
                }

                void WriteFailed()
                {
                    Server.WritePacket(message.tcpClient, Packet.InvalidCommand);
                }

                cmd.OnResult += WriteResult;
                cmd.OnFailed += WriteFailed;
                return cmd;
            }

            private SimSetObjectPositionCommand SIMSetObject(ControlMessage message)
            {
                return new SimSetObjectPositionCommand(message.robot, NetworkUtility.NetworkBytesToInt(message.payload, 1), NetworkUtility.NetworkBytesToPose(message.payload, 5));
            }

            /// <summary>
            /// The count is read through a delegate, so it reflects the scene when Execute runs,
            /// not when the message was decoded.
            /// </summary>
            private IRobotCommand SIMGetRobotCount(ControlMessage message)
            {
                return new SimCountCommand(message.robot, message.tcpClient, "SIMGetRobotCount",
                    () => Singleton<ObjectManager>.Instance.RobotCount);
            }

            private IRobotCommand SIMGetObjectCount(ControlMessage message)
            {
                return new SimCountCommand(message.robot, message.tcpClient, "SIMGetObjectCount",
                    () => Singleton<ObjectManager>.Instance.InanimateObjectCount);
            }

            /// <summary>
            /// One command type serves both count opcodes; the name given at construction becomes
            /// its Name.
            /// </summary>
            private class SimCountCommand : SimCommand
            {
                private readonly string name;
                private readonly TcpClient client;
                private readonly Func<int> count;

                public override string Name => name;
                public SimCountCommand(Robot robot, TcpClient client, string name, Func<int> count) : base(robot)
                {
                    this.client = client;
                    this.name = name;
                    this.count = count;
                }

                public override void Execute()
                {
                    base.Execute();
                    var reply = NetworkUtility.IntToNetworkBytes(count());
                    Server.WritePacket(client, new Packet(9, reply.Length, reply));
                    Complete(true);
                }
            }
        }

        /// <summary>
        /// Drive commands for robots with an IVWDrive component. Units are converted between the
        /// millimetre values on the wire and the values the drive uses.
        /// </summary>
        private class RoBIOSVWCommandFactory : IRoBIOSCommandFactory
        {
            private Dictionary<char, Func<IVWDrive, ControlMessage, IRobotCommand>> CommandFunctions { get; }

            public char[] CommandCharacters => CommandFunctions.Keys.ToArray();

            public RoBIOSVWCommandFactory()
            {
                CommandFunctions = new Dictionary<char, Func<IVWDrive, ControlMessage, IRobotCommand>>
                {
                    ['X'] = VWGetSpeed,
                    ['x'] = VWSetSpeed,
                    ['q'] = VWGetPosition,
                    ['Q'] = VWSetPosition,

                    ['y'] = VWStraight,
                    ['Y'] = VWTurn,
                    ['C'] = VWCurve,
                    ['z'] = VWRemain,
                    ['Z'] = VWDone,
                    ['L'] = VWWait,
                };
            }

            /// <summary>
            /// Returns null without an IVWDrive. Half of the VW opcodes ('X', 'q', 'z', 'Z', 'L')
            /// expect a reply and are then rejected, while 'x', 'Q', 'y', 'Y' and 'C' are ignored.
            /// </summary>
            public IRobotCommand GetCommand(ControlMessage message)
            {
                var vw = message.robot.GetComponent<IVWDrive>();
                if (vw != null)
                {
                    char command = (char)message.payload[0];
                    return CommandFunctions[command](vw, message);
                }

                return null;
            }

            private VWSetSpeedCommand VWSetSpeed(IVWDrive vw, ControlMessage message)
            {
                // payload: [0]=cmd,[1..2]=v (signed 16, mm/s),[3..4]=omega (signed 16, deg/s).
                short netV = (short)((message.payload[1] << 8) | (message.payload[2] & 0xFF));
                short netW = (short)((message.payload[3] << 8) | (message.payload[4] & 0xFF));

                // mm/s -> m/s; the angular sign is flipped.
                float userLinearVelocity = netV / 1000f;
                // Example: bytes FF 38 for v give -200, which becomes -0.2 m/s; bytes 00 5A for
                // omega give 90, which is passed on as -90.
                float userAngularVelocity = -netW;
                return new VWSetSpeedCommand(vw, userLinearVelocity, userAngularVelocity);
            }

            private VWGetSpeedCommand VWGetSpeed(IVWDrive vw, ControlMessage message)
            {
                var cmd = new VWGetSpeedCommand(vw);
                void WriteResult(Speed2D result)
                {
                    // Back to mm/s and deg/s for real library compatibility
                    int v = (int)(result.linear * 1000f);
                    // Inverse of VWSetSpeed: 0.2 m/s becomes 200, and an angular value of -90
                    // becomes 90. The casts drop any fraction toward zero.
                    int w = (int)(-result.angular);
                    var packet = new byte[8];
                    // Both values are written high byte first, four bytes each, which gives the
                    // 8-byte payload.
                    packet[0] = (byte)(v >> 24);
                    packet[1] = (byte)(v >> 16);
                    packet[2] = (byte)(v >> 8);
                    packet[3] = (byte)v;
                    packet[4] = (byte)(w >> 24);
                    packet[5] = (byte)(w >> 16);
                    packet[6] = (byte)(w >> 8);
                    packet[7] = (byte)w;
                    Server.WritePacket(message.tcpClient, new Packet(9, 8, packet));
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }

            private VWSetPositionCommand VWSetPosition(IVWDrive vw, ControlMessage message)
            {
                // x, y and phi are signed 16-bit big-endian values, passed on without unit
                // conversion, unlike the speeds.
                short x = (short)((message.payload[1] << 8) | (message.payload[2] & 0xFF));
                short y = (short)((message.payload[3] << 8) | (message.payload[4] & 0xFF));
                short phi = (short)((message.payload[5] << 8) | (message.payload[6] & 0xFF));
                return new VWSetPositionCommand(vw, x, y, phi);
            }

            private VWGetPositionCommand VWGetPosition(IVWDrive vw, ControlMessage message)
            {
                var cmd = new VWGetPositionCommand(vw);
                void WriteResult(Pose2D result)
                {
                    // Each value is truncated to a short and then written high byte first into the
                    // 6-byte reply.
                    short x = (short)result.x;
                    short y = (short)result.y;
                    short phi = (short)result.phi;
                    var packet = new byte[6];
                    packet[0] = (byte)(x >> 8);
                    packet[1] = (byte)x;
                    packet[2] = (byte)(y >> 8);
                    packet[3] = (byte)y;
                    packet[4] = (byte)(phi >> 8);
                    packet[5] = (byte)phi;
                    Server.WritePacket(message.tcpClient, new Packet(9, 6, packet));
                }

                cmd.OnResult += WriteResult;
                return cmd;
            }

            // Distances and speeds arrive in mm and mm/s and are passed on in
            // metres; angles arrive in radians.
            private VWStraightCommand VWStraight(IVWDrive vw, ControlMessage message)
                => new VWStraightCommand(vw,
                    NetworkUtility.NetworkBytesToFloat(message.payload, 1) * 0.001f,   // dist mm -> m
                    NetworkUtility.NetworkBytesToFloat(message.payload, 5) * 0.001f);  // speed mm/s -> m/s

            // The turn direction comes from the angle's sign; the speed is taken as its magnitude.
            private VWTurnCommand VWTurn(IVWDrive vw, ControlMessage message)
            {
                float phi = NetworkUtility.NetworkBytesToFloat(message.payload, 1);                       // radian, CCW+
                float speedRadPerSec = Mathf.Abs(NetworkUtility.NetworkBytesToFloat(message.payload, 5)); // rad/s
                // Example: phi -1.57 with a speed of -0.5 turns by -1.57 rad at 0.5 rad/s.
                return new VWTurnCommand(vw, phi, speedRadPerSec);
            }

            /// <summary>
            /// Example: the floats 1000, 1.57 and 500 become 1.0 m, 1.57 rad and 0.5 m.
            /// </summary>
            private VWCurveCommand VWCurve(IVWDrive vw, ControlMessage message)
                => new VWCurveCommand(vw,
                    NetworkUtility.NetworkBytesToFloat(message.payload, 1) * 0.001f,   // dist mm -> m
                    NetworkUtility.NetworkBytesToFloat(message.payload, 5),            // phi rad CCW+
                    NetworkUtility.NetworkBytesToFloat(message.payload, 9) * 0.001f); // R mm -> m

            private IRobotCommand VWRemain(IVWDrive vw, ControlMessage message)
            {
                // Remaining distance comes in metres and is replied in mm.
                return new VWRemainCommand(vw, remainingM =>
                {
                    // Example: 0.1234 m becomes 123 mm, since the cast drops the fraction; the
                    // four bytes are then written high byte first.
                    int remainingMM = (int) (remainingM * 1000f);
                    var packet = new byte[4];
                    packet[0] = (byte)(remainingMM >> 24);
                    packet[1] = (byte)(remainingMM >> 16);
                    packet[2] = (byte)(remainingMM >> 8);
                    packet[3] = (byte)remainingMM;
                    Server.WritePacket(message.tcpClient, new Packet(9, 4, packet));
                });
            }

            // Replies 1 when the drive has finished, else 0.
            private VWDoneCommand VWDone(IVWDrive vw, ControlMessage message)
                => new VWDoneCommand(vw, done =>
                {
                    // The reply payload is a single byte.
                    var packet = new byte[] { done ? (byte)1 : (byte)0 };
                    Server.WritePacket(message.tcpClient, new Packet(9, 1, packet));
                });

            // Replies with an acknowledgement once the drive has finished.
            private VWWaitCommand VWWait(IVWDrive vw, ControlMessage message)
                => new VWWaitCommand(vw, () =>
                {
                    // The acknowledgement is an empty packet, built with 13 and length 0 rather
                    // than the 9 used by the data replies above.
                    Server.WritePacket(message.tcpClient, new Packet(13, 0, null));
                });
        }
    }
}
