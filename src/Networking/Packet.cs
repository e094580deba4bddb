using System.Text;

namespace EyeSim.Networking
{
    /// <summary>
    /// One message on the wire: a 1-byte type, a 4-byte big-endian data size, then dataSize bytes.
    /// </summary>
    public class Packet
    {
        /// <summary>
        /// Packet type (1 byte) + Packet size (4 bytes)
        /// </summary>
        public const int HeaderSize = 5;

        public byte packetType;
        public int dataSize;
        public byte[] data;

        public Packet() { }
        
        /// <summary>
        /// Instantiates a new Packet, initializes data buffer.
        /// </summary>
        /// <param name="packetType">Type of packet.</param>
        /// <param name="dataSize">Size of packet.</param>
        public Packet(byte packetType, int dataSize)
        {
            this.packetType = packetType;
            this.dataSize = dataSize;
            // The buffer length always equals dataSize, so a zero size yields an empty array
            // rather than null.
            this.data = new byte[dataSize];
        }
        
        /// <summary>
        /// Instantiates a new Packet with existing data buffer.
        /// </summary>
        /// <param name="packetType">Type of packet.</param>
        /// <param name="dataSize">Size of data buffer.</param>
        /// <param name="data">Data buffer</param>
        public Packet(byte packetType, int dataSize, byte[] data)
        {
            this.packetType = packetType;
            this.dataSize = dataSize;
            // The caller must keep dataSize equal to data.Length, because serialization copies
            // data whole and writes dataSize bytes.
            this.data = data;
        }

        /// <summary>
        /// These shared instances have no data, so they rely on dataSize 0 to skip the data copy
        /// when serialized.
        /// </summary>
        public static readonly Packet Handshake = new Packet(2, 0, null);
        public static readonly Packet Ready = new Packet(5, 0, null);
        /// <summary>
        /// The size 18 counts the 17 message characters plus the trailing NUL, matching the encoded
        /// length.
        /// </summary>
        public static readonly Packet Reject = new Packet(4, 18, Encoding.ASCII.GetBytes("No robot in scene" + '\0'));
        public static readonly Packet InvalidCommand = new Packet(15, 0, null);
    }
}
