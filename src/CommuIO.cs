using System;
using System.Diagnostics;

namespace CommuIO
{
    /// <summary>
    /// Transports, as io.useProtocol holds them: -1 DCON over a TCP socket, 0 DCON over a serial
    /// port, 1 Modbus RTU over a serial port, 3 Modbus TCP.
    /// </summary>
    public enum Input { SOCKET = -1, COM = 0, MODRTU = 1, TCP = 3 }

    public static class Constants
    {
        /// <summary>no valid reply came</summary>
        public const int COMMUU_ERR = 1;
        /// <summary>module type of a standalone module</summary>
        public const int I7K_TYPE = -1;
    }

    /// <summary>
    /// High resolution tick counter.
    /// </summary>
    public class HiResTimer
    {
        public long Value { get { return Stopwatch.GetTimestamp(); } }
        public long Frequency { get { return Stopwatch.Frequency; } }
    }

    public static class Utility
    {
        /// <summary>
        /// count bytes of 0/1, bit 0 first
        /// </summary>
        public static byte[] ToBitArray(uint value, int count)
        {
            byte[] bits = new byte[count];
            for (int i = 0; i < count; i++)
                bits[i] = (byte)((value >> i) & 1);
            return bits;
        }
    }
}
