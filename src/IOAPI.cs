/*
 * Sends one command to a module and collects its reply within a single deadline. Open creates a
 * TcpClient (protocols -1 and 3) or a SerialPort (any other value) on first use and stores it on
 * io, so later calls reuse it. Close disposes it after a listed I/O exception, so the next call
 * opens it again. Both command methods drop stale input, write the frame, sleep delayTime if set,
 * then read through ReadByte, which measures the time left against a Stopwatch started when the
 * call began. The listed exception types give COMMUU_ERR (1); any other exception reaches the
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CommuIO;

namespace LANNOTRA
{
    /// <summary>
    /// Sends one command to the module over the transport that io.useProtocol names and returns
    /// its reply: DCON text over TCP (-1) or a serial port (0), Modbus RTU (1) or Modbus TCP (3).
    /// The transport is opened on first use and kept open on io.
    /// </summary>
    public static class IOAPI
    {
        /// <summary>
        /// Shared by every CIO and incremented on each Modbus call, RTU included; as a ushort it
        /// wraps from 65535 to 0.
        /// </summary>
        private static ushort transactionId = 0;

        /// <summary>
        /// DCON command: cmd + CR out, the reply up to its CR back (without the CR).
        /// </summary>
        public static short doDCONCmd(CIO io, CmdDebug p, ref short len, string cmd, ref string reply, ref short respTime)
        {
            // A broadcast gets no reply, so it skips the discard and returns as soon as the
            // command is written.
            bool broadcast = (p.cmdType == (int)DCONCmdType.Broadcast);
            // Started before Open, so time spent connecting and writing shortens the window left
            // for the reply.
            Stopwatch sw = Stopwatch.StartNew();
            reply = string.Empty;
            len = 0;
            try
            {
                Stream s = Open(io);
                if (!broadcast) Discard(io);
                byte[] buf = Encoding.ASCII.GetBytes(cmd + "\r");
                s.Write(buf, 0, buf.Length);
                if (io.delayTime > 0) Thread.Sleep(io.delayTime);
                if (broadcast) return 0;
                StringBuilder sb = new StringBuilder();
                int b;
                // A timeout gives -1, which is not '\r', so the loop body sees it and fails the
                // call.
                while ((b = ReadByte(io, sw)) != '\r')
                {
                    if (b < 0) return (short)Constants.COMMUU_ERR;
                    sb.Append((char)b);
                }
                // A bare CR with no text counts as no reply.
                if (sb.Length == 0) return (short)Constants.COMMUU_ERR;
                reply = sb.ToString();
                len = (short)reply.Length;
                respTime = (short)sw.ElapsedMilliseconds;
                p.rec = reply;
                p.responseTime = respTime;
                return 0;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                Close(io);
                return (short)Constants.COMMUU_ERR;
            }
        }

        /// <summary>
        /// Modbus command: cmd is address, function, data. RTU adds the CRC, TCP the MBAP header;
        /// reply gets address, function, data and rlen its length.
        /// </summary>
        public static short doModbusCmd(CIO io, CmdDebug p, short len, byte[] cmd, ref short rlen, byte[] reply, ref short respTime)
        {
            Stopwatch sw = Stopwatch.StartNew();
            rlen = 0;
            try
            {
                Stream s = Open(io);
                Discard(io);
                byte[] frame;
                bool tcp = (io.useProtocol == (short)Input.TCP);
                ushort tid = ++transactionId;
                if (tcp)
                {
                    // MBAP header: bytes 2-3 (protocol id) stay 0, and the length counts address,
                    // function and data. For example, with tid 1 and cmd 01 46 00 (len 3) the
                    // frame is 00 01 00 00 00 03 01 46 00.
                    frame = new byte[len + 6];
                    frame[0] = (byte)(tid >> 8);
                    frame[1] = (byte)tid;
                    frame[4] = (byte)(len >> 8);
                    frame[5] = (byte)len;
                    Array.Copy(cmd, 0, frame, 6, len);
                }
                else
                {
                    frame = new byte[len + 2];
                    Array.Copy(cmd, frame, len);
                    // CRC over address, function and data, appended low byte first as RTU
                    // requires.
                    ushort crc = Crc16(frame, len);
                    frame[len] = (byte)crc;
                    frame[len + 1] = (byte)(crc >> 8);
                }
                s.Write(frame, 0, frame.Length);
                if (io.delayTime > 0) Thread.Sleep(io.delayTime);

                int n;
                if (tcp)
                {
                    byte[] head = new byte[6];
                    if (!ReadBytes(io, sw, head, 6)) return (short)Constants.COMMUU_ERR;
                    // The MBAP length counts unit id, function and data, so reply starts with the
                    // address as in the RTU case.
                    n = (head[4] << 8) + head[5];
                    // n below 2 would leave no function byte for the exception test below; n above
                    // reply.Length would overrun reply.
                    if (n < 2 || n > reply.Length || !ReadBytes(io, sw, reply, n)) return (short)Constants.COMMUU_ERR;
                    // Checked only after the body is read, so a stale reply with another id is
                    // consumed rather than left in the stream.
                    if (head[0] != (byte)(tid >> 8) || head[1] != (byte)tid) return (short)Constants.COMMUU_ERR;
                }
                else
                {
                    // an RTU frame ends with a silence on the line
                    byte[] buf = new byte[reply.Length + 2];
                    // The first byte may take the whole timeout; each later byte gets a fresh 20
                    // ms window, so the frame ends on a 20 ms silence or when buf is full.
                    int b = ReadByte(io, sw);
                    n = 0;
                    while (b >= 0 && n < buf.Length)
                    {
                        buf[n++] = (byte)b;
                        Stopwatch gap = Stopwatch.StartNew();
                        b = ReadByte(io, gap, 20);
                    }
                    // At least address, function and two CRC bytes; the CRC is compared low byte
                    // first.
                    if (n < 4 || Crc16(buf, n - 2) != (ushort)(buf[n - 2] + (buf[n - 1] << 8))) return (short)Constants.COMMUU_ERR;
                    n -= 2;
                    Array.Copy(buf, reply, n);
                }
                rlen = (short)n;
                respTime = (short)sw.ElapsedMilliseconds;
                // A function byte with the high bit set is a Modbus exception reply; rlen and
                // reply are still filled, so the caller can read the exception code in reply[2].
                if ((reply[1] & 0x80) != 0) return (short)ErrorCode.CIO_NotSupport;
                return 0;
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException || e is UnauthorizedAccessException || e is InvalidOperationException)
            {
                Close(io);
                return (short)Constants.COMMUU_ERR;
            }
        }

        /// <summary>
        /// Modbus CRC-16 (polynomial 0xA001, start 0xFFFF) of the first n bytes.
        /// </summary>
        private static ushort Crc16(byte[] data, int n)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < n; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                    crc = (ushort)(((crc & 1) != 0) ? ((crc >> 1) ^ 0xA001) : (crc >> 1));
            }
            return crc;
        }

        private static Stream Open(CIO io)
        {
            // An open transport is returned whatever useProtocol says now, so changing the
            // protocol, port or address on io has no effect until Close runs.
            if (io.serial != null) return io.serial.BaseStream;
            if (io.tcp != null) return io.tcp.GetStream();
            // Only -1 and 3 use TCP; 0, 1 and any other value open the serial port.
            if (io.useProtocol == (short)Input.SOCKET || io.useProtocol == (short)Input.TCP)
            {
                io.tcp = new TcpClient();
                // Short command frames go out at once instead of waiting to be coalesced with
                // later data.
                io.tcp.NoDelay = true;
                io.tcp.Connect(io.ipAddress, io.ipPort);
                return io.tcp.GetStream();
            }
            // Always 8 data bits, no parity, one stop bit at io.baudRate; a port in use or missing
            // throws an exception that the callers' filter catches.
            io.serial = new SerialPort(io.comPort, io.baudRate, Parity.None, 8, StopBits.One);
            io.serial.Open();
            return io.serial.BaseStream;
        }

        private static void Close(CIO io)
        {
            if (io.serial != null) io.serial.Dispose();
            if (io.tcp != null) io.tcp.Dispose();
            io.serial = null;
            io.tcp = null;
        }

        /// <summary>
        /// Drops input that came before this command.
        /// </summary>
        private static void Discard(CIO io)
        {
            // Reads every byte already buffered, such as a late reply to a command that timed out,
            // so it cannot be taken as this command's answer. io.tcp is set here because Open ran
            // first.
            if (io.serial != null) io.serial.DiscardInBuffer();
            else
                while (io.tcp.Available > 0) io.tcp.GetStream().ReadByte();
        }

        private static bool ReadBytes(CIO io, Stopwatch sw, byte[] buf, int n)
        {
            for (int i = 0; i < n; i++)
            {
                int b = ReadByte(io, sw);
                if (b < 0) return false;
                buf[i] = (byte)b;
            }
            return true;
        }

        /// <summary>
        /// Next byte, or -1 when none came within io.useTimeout (or timeout) ms of sw's start.
        /// </summary>
        private static int ReadByte(CIO io, Stopwatch sw, int timeout = -1)
        {
            // Time left until the deadline; for example, with useTimeout 1000 and 350 ms elapsed,
            // left is 650.
            int left = ((timeout < 0) ? io.useTimeout : timeout) - (int)sw.ElapsedMilliseconds;
            if (left <= 0) return -1;
            if (io.serial != null)
            {
                // Set before each byte, so the whole reply, not each byte, is bounded by the
                // timeout.
                io.serial.ReadTimeout = left;
                try { return io.serial.ReadByte(); }
                catch (TimeoutException) { return -1; }
            }
            // Poll takes microseconds, hence the factor 1000.
            if (!io.tcp.Client.Poll(left * 1000, SelectMode.SelectRead)) return -1;
            int b = io.tcp.GetStream().ReadByte();
            // Poll also reports a closed connection as readable; the throw makes the caller close
            // the transport.
            if (b < 0) throw new IOException("connection closed");
            return b;
        }
    }
}
