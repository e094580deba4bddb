using EyeSim.Logging;
using EyeSim.Robots;
using EyeSim.Utils;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

namespace EyeSim.Networking
{
    public class Server
    {
        public static Server Instance { get; private set; }
        private readonly int port = 34721;
        private readonly int cliPort = 34722;
        // Default to loopback so only same-host clients can connect. Override with
        // EYESIM_BIND=0.0.0.0 (or a specific NIC's IP) to expose on the network.
        // Malformed override falls back to loopback.
        private readonly IPAddress localAddr = ResolveBindAddress();

        /// <summary>
        /// A value that is unset, empty or not a valid IP address leaves the bind address at
        /// loopback.
        /// </summary>
        private static IPAddress ResolveBindAddress()
        {
            string overrideAddr = Environment.GetEnvironmentVariable("EYESIM_BIND");
            if (!string.IsNullOrEmpty(overrideAddr) && IPAddress.TryParse(overrideAddr.Trim(), out IPAddress parsed))
            {
                Logger.Warn($"EYESIM_BIND override active: listening on {parsed} instead of 127.0.0.1.");
                return parsed;
            }
            return IPAddress.Parse("127.0.0.1");
        }

        // Queue for STARTSIM commands to be processed on the main thread.
        public readonly ConcurrentQueue<string> LoadSimQueue = new ConcurrentQueue<string>();

        
        private TcpListener tcpListener;
        private TcpListener cliListener;
        private bool listening;
        private Thread listenerThread;
        
        private readonly byte[] recvBuf = new byte[1024];
        
        private readonly List<ControlClient> clients = new List<ControlClient>();
        
        public readonly ConcurrentQueue<ControlMessage> MessageQueue = new ConcurrentQueue<ControlMessage>();
        public readonly ConcurrentQueue<Robot> DisconnectedRobots = new ConcurrentQueue<Robot>();

        public Server()
        {
            // The most recently constructed server replaces Instance.
            Instance = this;
        }

        public bool MessageReady { get; private set; }

        public void Start()
        {
            listening = true;
            tcpListener = new TcpListener(localAddr, port);
            try
            {
                tcpListener.Start();
                Logger.Verbose("Server started");
            }
            catch (SocketException)
            {
                // The update thread still starts, for the CLI listener, and skips this one, which
                // was never started.
                tcpListener = null;
                Notifier.Instance.Error("Unable to start server: Socket in use");
                Logger.Error("Unable to start server: Socket in use");
            }

            // CLI listener on a separate port — accepts connections briefly to read
            // STARTSIM commands, then disconnects. Does not disrupt the external API.
            cliListener = new TcpListener(localAddr, cliPort);
            try
            {
                cliListener.Start();
            }
            catch (SocketException)
            {
                cliListener = null;
                Logger.Error("Unable to start CLI listener: Socket in use");
            }

            // Accepting and polling run on their own thread so the caller of Start is not blocked.
            listenerThread = new Thread(() => Update().Wait());
            listenerThread.Start();
        }

        /// <summary>
        /// Sends a packet to all robots.
        /// </summary>
        public void Broadcast(Packet p)
        {
            lock (clients)
            {
                foreach (ControlClient client in clients)
                {
                    // A client that has gone does not keep the packet from the others.
                    try { WritePacket(client, p); }
                    catch (Exception) { }
                }
            }
        }

        public void Stop()
        {
            if (listening)
            {
                listening = false;
                // Join waits for the loop to see listening == false, which can take up to one 200
                // ms delay.
                listenerThread.Join();
                tcpListener?.Stop();
                cliListener?.Stop();
            }
        }

        /// <summary>
        /// Async update loop. Listens for connections, polls packet buffers from connected robots.
        /// </summary>
        public async Task Update()
        {
            while (listening)
            {
                // Check for new connections
                if (tcpListener != null && tcpListener.Pending())
                {
                    TcpClient client = await tcpListener.AcceptTcpClientAsync();
                    ResolveConnection(client);
                }

                // Check for CLI connections (STARTSIM commands)
                if (cliListener != null && cliListener.Pending())
                {
                    TcpClient cliClient = await cliListener.AcceptTcpClientAsync();
                    HandleCLIConnection(cliClient);
                }

                // Polling with Pending and a 200 ms pause, rather than blocking on Accept, lets
                // the loop notice Stop.
                await Task.Delay(200);
            }
        }

        private async void HandleCLIConnection(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();

                // Header is exactly 5 bytes. TCP may deliver fewer — accumulate reads.
                byte[] headerBuf = new byte[Packet.HeaderSize];
                using CancellationTokenSource cts = new CancellationTokenSource(TimeSpan.FromSeconds(3));

                int totalRead = 0;
                while (totalRead < Packet.HeaderSize)
                {
                    // The 3-second token covers the header and data reads together, so a slow CLI
                    // client is dropped after that.
                    int read = await stream.ReadAsync(headerBuf, totalRead, Packet.HeaderSize - totalRead, cts.Token);
                    if (read == 0) return;
                    totalRead += read;
                }

                byte packetType = headerBuf[0];
                int dataSize = NetworkUtility.NetworkBytesToInt(headerBuf, 1);

                // Only type 18 with a non-empty body is acted on; any other packet is read and the
                // connection closed.
                if (packetType == 18 && dataSize > 0)
                {
                    byte[] dataBuf = await ReadDataAsync(stream, dataSize, cts.Token);

                    // Trailing NUL padding is removed so C-style senders and plain strings give
                    // the same command.
                    string command = Encoding.UTF8.GetString(dataBuf, 0, dataBuf.Length).TrimEnd('\0');
                    // Enqueue for main-thread processing — don't load the scene on this thread.
                    LoadSimQueue.Enqueue(command);
                }
            }
            catch
            {
                // Timeout or socket error — nothing to do for CLI probes.
            }
            finally
            {
                client.Close();
            }
        }

        public event Action<Robot> OnClientConnected;

        /// <summary>
        /// Reads packets from a connected client and queues their payloads
        /// until the connection closes. Reading waits while the simulation is paused.
        /// </summary>
        /// <param name="controlClient">Connected control client</param>
        public async void HandleClient(ControlClient controlClient)
        {
            try
            {
                while (controlClient.tcpClient.Connected)
                {
                    // While paused, incoming packets stay in the socket buffer instead of being
                    // queued.
                    while (SimulationPause.IsPaused && controlClient.tcpClient.Connected)
                    {
                        await Task.Delay(20);
                    }

                    Packet p = await ReadPacketAsync(controlClient);
                    // A null result covers a closed connection, a negative size and a short body
                    // alike, and ends the client.
                    if (p == null) break; //No packet came in.

                    // Zero-length packets are read but not queued, since there is no payload to
                    // handle.
                    if ((p.dataSize > 0) && (p.data != null) && (p.data.Length > 0)) {
                        MessageQueue.Enqueue(new ControlMessage(controlClient.tcpClient, controlClient.robot, p.data));
                    }
                }
            }
            catch(Exception)
            {
            }

            // The connection has ended: release its socket and send it nothing more.
            controlClient.tcpClient.Close();
            lock (clients) clients.Remove(controlClient);

            // Add the robot that disconnect to the queue for removal
            if(controlClient.robot != null)
            {
                // Robots are queued for removal by another thread; this thread does not touch
                // scene objects.
                DisconnectedRobots.Enqueue(controlClient.robot);
            }
        }

        private void ResolveConnection(TcpClient client)
        {
            // Only a selected robot that implements IControllable gets a client; otherwise the
            // peer receives Reject.
            if (Robot.SelectedRobot is IControllable)
            {
                AcceptConnection(new ControlClient(client, Robot.SelectedRobot));
            }
            else
            {
                RejectConnection(client);
            }
        }

        /// <summary>
        /// Send handshake packet to accept connection, then ready packet to the start simulation.
        /// </summary>
        /// <param name="client">Accepted client</param>
        private void AcceptConnection(ControlClient client)
        {
            // Accept connection, ready simulation
            lock (clients) clients.Add(client);
            // Handshake must be written before Ready, and both before the reader thread starts.
            WritePacket(client, Packet.Handshake);
            WritePacket(client, Packet.Ready);
            client.controlThread = new Thread(() => { this.HandleClient(client); });
            client.controlThread.Start();
            OnClientConnected?.Invoke(client.robot);
        }

        /// <summary>
        /// Sends a reject packet to the connecting client.
        /// </summary>
        /// <param name="client">Rejected client</param>
        private void RejectConnection(TcpClient client)
        {
            WritePacket(client, Packet.Reject);
            client.Close();
        }

        private void Flush(NetworkStream stream)
        {
            byte[] swallow = new byte[128];
            // Reads until no buffered data remains; bytes that arrive afterwards are not
            // discarded.
            while (stream.DataAvailable)
            {
                stream.Read(swallow, 0, swallow.Length);
            }
        }

        /// <summary>
        /// Broadcast a key event to connected robot clients.
        /// </summary>
        /// <param name="keyMask">Pressed key bitmask.</param>
        public void SendKeyEvent(int keyMask)
        {
            SendKeyPacket(BuildKeyPacket(keyMask), null);
        }

        /// <summary>
        /// Send a key event only to clients attached to the focused robot.
        /// </summary>
        /// <param name="targetRobot">Focused robot.</param>
        /// <param name="keyMask">Pressed key bitmask.</param>
        public void SendKeyEvent(Robot targetRobot, int keyMask)
        {
            SendKeyPacket(BuildKeyPacket(keyMask), targetRobot);
        }

        private Packet BuildKeyPacket(int keyMask)
        {
            byte[] keyMaskData = NetworkUtility.IntToNetworkBytes(keyMask);
            return new Packet(16, keyMaskData.Length, keyMaskData);
        }

        private void SendKeyPacket(Packet packet, Robot robot)
        {
            lock (clients)
            {
                // Iterating backwards lets RemoveAt drop dead clients without skipping the next entry.
                for (int i = clients.Count - 1; i >= 0; i--)
                {
                    ControlClient client = clients[i];
                    if (client == null || client.tcpClient == null || !client.tcpClient.Connected)
                    {
                        clients.RemoveAt(i);
                        continue;
                    }

                    // A null robot means broadcast; otherwise only clients bound to that robot receive
                    // the packet.
                    if (robot != null && client.robot != robot)
                    {
                        continue;
                    }

                    try
                    {
                        WritePacket(client, packet);
                    }
                    catch (Exception)
                    {
                        clients.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Broadcast a touch event to all connected robot clients.
        /// </summary>
        /// <param name="x">Click X position in screen coordinates.</param>
        /// <param name="y">Click Y position in screen coordinates.</param>
        public void SendTouchEvent(int x, int y)
        {
            byte[] xBytes = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(x));
            byte[] yBytes = System.BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(y));
            // The payload is x then y, each a 4-byte big-endian int, 8 bytes in total.
            byte[] data = new byte[8];
            System.Array.Copy(xBytes, 0, data, 0, 4);
            System.Array.Copy(yBytes, 0, data, 4, 4);

            Packet packet = new Packet(17, 8, data);

            lock (clients)
            {
                for (int i = clients.Count - 1; i >= 0; i--)
                {
                    ControlClient client = clients[i];
                    if (client == null || client.tcpClient == null || !client.tcpClient.Connected)
                    {
                        clients.RemoveAt(i);
                        continue;
                    }
                    try
                    {
                        WritePacket(client, packet);
                    }
                    catch
                    {
                        clients.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Read a packet from a connection. Required minimum = header 5 bytes.
        /// Data after 5 bytes.
        /// </summary>
        /// <param name="client">TCP client</param>
        /// <returns>A packet, or null if unable to read from the network stream</returns>
        private Packet ReadPacket(ControlClient client)
        {
            NetworkStream stream = client.tcpClient.GetStream();

            // Read 5 byte header
            int totalBytesRead = 0;
            while (totalBytesRead < Packet.HeaderSize)
            {
                // Reads fill the shared recvBuf, so this method is not safe to run for two clients
                // at once.
                int readAmount = stream.Read(recvBuf, totalBytesRead, Packet.HeaderSize - totalBytesRead);
                if (readAmount == 0)
                {
                    // Connection is closed
                    return null;
                }
                totalBytesRead += readAmount;
            }

            int dataSize = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(recvBuf, 1));
            if (dataSize < 0)
            {
                return null;
            }
            if (dataSize == 0)
            {
                return new Packet(recvBuf[0], 0);
            }

            byte[] data = ReadData(stream, dataSize);
            // A peer that closes mid-body yields a short array, which is treated as a failed read.
            if (data.Length < dataSize)
            {
                return null;
            }

            return new Packet(recvBuf[0], dataSize, data);
        }

        /// <summary>
        /// Reads up to size bytes, growing the buffer only as data arrives.
        /// </summary>
        private static byte[] ReadData(NetworkStream stream, int size)
        {
            using MemoryStream received = new MemoryStream();
            byte[] chunk = new byte[8192];
            // Growing a MemoryStream as bytes arrive avoids allocating a large buffer up front
            // from a size field the peer supplied.
            while (received.Length < size)
            {
                int readAmount = stream.Read(chunk, 0, (int)Math.Min(chunk.Length, size - received.Length));
                if (readAmount == 0) break;
                received.Write(chunk, 0, readAmount);
            }
            return received.ToArray();
        }

        /// <summary>
        /// Reads up to size bytes asynchronously, growing the buffer only as data arrives.
        /// </summary>
        private static async Task<byte[]> ReadDataAsync(NetworkStream stream, int size, CancellationToken token)
        {
            using MemoryStream received = new MemoryStream();
            byte[] chunk = new byte[8192];
            while (received.Length < size)
            {
                int readAmount = await stream.ReadAsync(chunk, 0, (int)Math.Min(chunk.Length, size - received.Length), token);
                if (readAmount == 0) break;
                received.Write(chunk, 0, readAmount);
            }
            return received.ToArray();
        }

        private async Task<Packet> ReadPacketAsync(ControlClient client)
        {
            NetworkStream stream = client.tcpClient.GetStream();

            // Read 5 byte header
            byte[] recvBuf = new byte[1024];
            int totalBytesRead = 0;
            while (totalBytesRead < Packet.HeaderSize)
            {
                // Cancelling the client's token ends a pending read with an exception, which
                // HandleClient catches.
                int readAmount = await stream.ReadAsync(recvBuf, totalBytesRead, Packet.HeaderSize - totalBytesRead, client.cts.Token);
                if (readAmount == 0)
                {
                    // Connection is closed
                    return null;
                }
                totalBytesRead += readAmount;
            }

            int dataSize = NetworkUtility.NetworkBytesToInt(recvBuf, 1);
            if (dataSize < 0)
            {
                return null;
            }
            if (dataSize == 0)
            {
                return new Packet(recvBuf[0], 0);
            }

            byte[] data = await ReadDataAsync(stream, dataSize, client.cts.Token);
            if (data.Length < dataSize)
            {
                return null;
            }

            return new Packet(recvBuf[0], dataSize, data);
        }

        /// <summary>
        /// Serializes a packet into a buffer holding its header and data.
        /// </summary>
        /// <param name="packet">Packet to serialize</param>
        /// <returns>Byte buffer ready to be written to a network stream</returns>
        private static byte[] SerializePacket(Packet packet)
        {
            // The header is written into the first 5 bytes and the data is copied from offset 5
            // on.
            byte[] buffer = new byte[packet.dataSize + Packet.HeaderSize];
            int netSize = IPAddress.HostToNetworkOrder(packet.dataSize);

            buffer[0] = packet.packetType;
            BitConverter.GetBytes(netSize).CopyTo(buffer, 1);
            if (packet.dataSize > 0)
            {
                packet.data.CopyTo(buffer, Packet.HeaderSize);
            }

            return buffer;
        }

        public static void WritePacket(ControlClient client, Packet packet)
        {
            // The count written always equals the length of the serialized buffer.
            client.tcpClient.GetStream().Write(SerializePacket(packet), 0, packet.dataSize + Packet.HeaderSize);
        }

        public static void WritePacket(TcpClient tcpClient, Packet packet)
        {
            tcpClient.GetStream().Write(SerializePacket(packet), 0, packet.dataSize + Packet.HeaderSize);
        }
    }
}
