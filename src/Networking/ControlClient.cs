using System.Net.Sockets;
using System.Threading;
using EyeSim.Robots;

namespace EyeSim.Networking
{
    /// <summary>
    /// A connected program and the robot it controls. The server reads its packets on controlThread;
    /// cancelling cts ends a pending read.
    /// </summary>
    public class ControlClient
    {
        public readonly TcpClient tcpClient;
        public readonly Robot robot;
        public Thread controlThread;
        public readonly CancellationTokenSource cts = new CancellationTokenSource();

        public ControlClient(TcpClient tcpClient, Robot robot)
        {
            this.tcpClient = tcpClient;
            this.robot = robot;
        }
    }
}
