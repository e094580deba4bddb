/*
 * Reads one motor's encoder and sends the tick count back over the program's TCP connection. The
 * motor and its number come from MotorCommand, and the client comes from the constructor.
 */
using System.Net.Sockets;
using EyeSim.Networking;

namespace EyeSim.Robots.Commands
{
    /// <summary>
    /// Replies to the program with the motor's encoder ticks as one int32.
    /// </summary>
    public class EncoderReadCommand : MotorCommand
    {
        private readonly TcpClient client;

        public override string Name => "ENCODERRead";

        public EncoderReadCommand(IMotor motor, int motorIndex, TcpClient client) : base(motor, motorIndex)
        {
            this.client = client;
        }

        public override void Execute()
        {
            base.Execute();
            // IntToNetworkBytes turns the tick count into the reply bytes. An unknown motor reads
            // 0, so a bad index still gets a reply.
            var reply = NetworkUtility.IntToNetworkBytes(motor.ReadEncoder(motorIndex));
            Server.WritePacket(client, new Packet(9, reply.Length, reply));
            Complete(true);
        }
    }
}
