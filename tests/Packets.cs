using System;
using LiveForSpeed.InSim.Garnelin;

namespace LiveForSpeed.InSim.Garnelin.Tests
{
    /// <summary>
    /// Builds raw InSim packets from the offsets that Decoder.cs reads.
    /// </summary>
    static class Packets
    {
        /// <summary>
        /// A zeroed packet of the given size, with its size and type bytes set.
        /// </summary>
        public static byte[] Make(int size, Enums.ISP type)
        {
            byte[] p = new byte[size];
            p[0] = (byte)size;
            p[1] = (byte)type;
            return p;
        }

        /// <summary>
        /// Writes text at the offset, a byte for each char.
        /// </summary>
        public static byte[] Text(byte[] p, int offset, string text)
        {
            for (int i = 0; i < text.Length; i++) p[offset + i] = (byte)text[i];
            return p;
        }

        /// <summary>
        /// Writes a little-endian value of 2 or 4 bytes at the offset.
        /// </summary>
        public static byte[] Put(byte[] p, int offset, int value, int width)
        {
            Array.Copy(BitConverter.GetBytes(value), 0, p, offset, width);
            return p;
        }
    }
}
