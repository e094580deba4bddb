/*
 * Pairs a received payload with the TCP connection and robot it came from, so the server can queue
 * it for later handling.
 */
using EyeSim.Robots;
using System.Net.Sockets;

namespace EyeSim.Networking
{
    public struct ControlMessage
    {
        public readonly TcpClient tcpClient;
        public readonly Robot robot;
        public readonly byte[] payload;
        public ControlMessage(TcpClient tcpClient, Robot robot, byte[] payload)
        {
            this.tcpClient = tcpClient;
            this.robot = robot;
            this.payload = payload;
        }
    }
}
