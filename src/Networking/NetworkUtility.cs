using System;
using System.Collections.Generic;
using System.Net;

namespace EyeSim.Networking
{
    public static class NetworkUtility
    {
        /// <summary>
        /// Converts 4 bytes of network data to an int
        /// </summary>
        /// <param name="data">Array containing data to convert</param>
        /// <param name="startIndex">The start index for the integer in the data array</param>
        /// <returns>The containing integer</returns>
        public static int NetworkBytesToInt(byte[] data, int startIndex)
        {
            // Wire order is big-endian; NetworkToHostOrder swaps only on little-endian hosts, so
            // 0x00 0x00 0x01 0x00 at startIndex gives 256.
            return (IPAddress.NetworkToHostOrder(BitConverter.ToInt32(data, startIndex)));
        }

        /// <summary>
        /// Converts 4 bytes of network data to a float
        /// </summary>
        /// <param name="data">Array containing data to convert</param>
        /// <param name="startIndex">The start index for the float in the data array</param>
        /// <returns>The containing float</returns>
        public static float NetworkBytesToFloat(byte[] data, int startIndex)
        {
            // Needs four readable bytes from startIndex on both paths, otherwise the indexing or
            // ToSingle throws.
            if (BitConverter.IsLittleEndian)
            {
                // Reversing the four bytes into a fresh array turns big-endian wire order into
                // host order and leaves the caller's buffer untouched.
                return BitConverter.ToSingle(
                    new byte[]
                    {
                        data[startIndex + 3],
                        data[startIndex + 2],
                        data[startIndex + 1],
                        data[startIndex]
                    }, 0);
            }
            else
            {
                return BitConverter.ToSingle(data, startIndex);
            }
        }

        /// <summary>
        /// Converts byte stream to pose object.
        /// </summary>
        /// <param name="data">Byte array to convert to pose object</param>
        /// <param name="startIndex">Index to start conversion</param>
        /// <returns>Pose object</returns>
        public static Pose NetworkBytesToPose(byte[] data, int startIndex)
        {
            // Reads six consecutive floats, 24 bytes in all, so data must hold at least startIndex
            // + 24 bytes.
            return Pose.FromEyeSimParams(NetworkBytesToFloat(data, startIndex), NetworkBytesToFloat(data, startIndex + 4), NetworkBytesToFloat(data, startIndex + 8), NetworkBytesToFloat(data, startIndex + 12), NetworkBytesToFloat(data, startIndex + 16), NetworkBytesToFloat(data, startIndex + 20));
        }


        /// <summary>
        /// Converts an integer to network bytes
        /// </summary>
        /// <param name="i">The integer to convert</param>
        /// <returns>The array containing network bytes</returns>
        public static byte[] IntToNetworkBytes(int i)
        {
            // The result is always four bytes, most significant first, e.g. 256 becomes 00 00 01
            // 00.
            return (BitConverter.GetBytes(IPAddress.HostToNetworkOrder(i)));
        }

        /// <summary>
        /// Converts a float to network bytes
        /// </summary>
        /// <param name="f">The float to convert</param>
        /// <returns>The array containing network bytes</returns>
        public static byte[] FloatToNetworkBytes(float f)
        {
            // GetBytes yields host order, so little-endian hosts reverse it to send the most
            // significant byte first.
            byte[] bytes = BitConverter.GetBytes(f);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return (bytes);
        }

        /// <summary>
        /// Converts a pose object into bytes to be transmitted;
        /// </summary>
        /// <param name="pose">Pose to be transmitted</param>
        /// <returns>Byte array with position data</returns>
        public static byte[] PoseToNetworkBytes(Pose pose)
        {
            // Six big-endian floats, position x,y,z then rotation x,y,z, 24 bytes; the receiver
            // must read them in this order.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(FloatToNetworkBytes(pose.position.x));
            bytes.AddRange(FloatToNetworkBytes(pose.position.y));
            bytes.AddRange(FloatToNetworkBytes(pose.position.z));
            bytes.AddRange(FloatToNetworkBytes(pose.rotation.x));
            bytes.AddRange(FloatToNetworkBytes(pose.rotation.y));
            bytes.AddRange(FloatToNetworkBytes(pose.rotation.z));
            return bytes.ToArray();
        }

        /// <summary>
        /// Converts a Pose2D object into bytes to be transmitted.
        /// </summary>
        /// <param name="pose">Pose2D to be transmitted</param>
        /// <returns>Byte array with position data</returns>
        public static byte[] Pose2DToNetworkBytes(Pose2D pose)
        {
            // Three big-endian floats x, y, phi, giving a 12-byte buffer.
            List<byte> bytes = new List<byte>();
            bytes.AddRange(FloatToNetworkBytes(pose.x));
            bytes.AddRange(FloatToNetworkBytes(pose.y));
            bytes.AddRange(FloatToNetworkBytes(pose.phi));
            return bytes.ToArray();
        }
    }
}
