// STAND-IN: a plain stand-in for an I/O module, not an emulation of one. It answers each request
// from a reply table and nothing else, so that the LANNOTRA library can be run over a real
// transport (TCP on 127.0.0.1, or a serial device such as one end of a socat pty pair).
//
//   dotnet run --project stubs/ModuleStandIn -- --tcp PORT | --serial PATH [--modbus] --replies FILE
//
// Reply table, one pair a line ("# " starts a comment; a DCON request may start with '#'):
//   $01M => !017060
//   01 03 00 60 00 02 => 01 03 04 12 34 00 01     (Modbus: address, function, data; no CRC or header)
// A DCON request not in the table gets '?' and the request's two address digits, a broadcast
// (address "**") gets no reply; a Modbus request not in the table gets exception 01.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ModuleStandIn
{
    public class StandIn
    {
        private readonly Dictionary<string, string> replies;
        private readonly bool modbus;
        private TcpListener listener;
        private SerialPort serial;
        private volatile bool stopped;

        /// <summary>every request received, as its table key</summary>
        public readonly List<string> Requests = new List<string>();

        public StandIn(Dictionary<string, string> replies, bool modbus)
        {
            this.replies = replies;
            this.modbus = modbus;
        }

        public static Dictionary<string, string> LoadReplies(IEnumerable<string> lines)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            foreach (string line in lines)
            {
                int i = line.IndexOf("=>");
                if (i < 0 || line.TrimStart().StartsWith("# ")) continue;
                table[line.Substring(0, i).Trim()] = line.Substring(i + 2).Trim();
            }
            return table;
        }

        /// <summary>Listens on 127.0.0.1:port (0 = any free port); returns the port.</summary>
        public int ListenTcp(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (!stopped)
                    {
                        TcpClient c = listener.AcceptTcpClient();
                        new Thread(() => Serve(c.GetStream(), true)) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void ListenSerial(string path)
        {
            serial = new SerialPort(path, 9600, Parity.None, 8, StopBits.One);
            serial.Open();
            new Thread(() => Serve(serial.BaseStream, false)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            stopped = true;
            if (listener != null) listener.Stop();
            if (serial != null) serial.Close();
        }

        private void Serve(Stream s, bool tcp)
        {
            try
            {
                while (!stopped)
                {
                    if (!modbus) ServeDCON(s);
                    else if (tcp) ServeModbusTCP(s);
                    else ServeRTU(s);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException || e is OperationCanceledException) { }
        }

        private void ServeDCON(Stream s)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = s.ReadByte()) != '\r')
            {
                if (b < 0) throw new IOException("closed");
                sb.Append((char)b);
            }
            string req = sb.ToString();
            string reply = Answer(req);
            if (reply == null)
                reply = (req.Length >= 3 && req.Substring(1, 2) == "**") ? null : "?" + (req.Length >= 3 ? req.Substring(1, 2) : "");
            if (reply != null) Write(s, Encoding.ASCII.GetBytes(reply + "\r"));
        }

        private void ServeModbusTCP(Stream s)
        {
            byte[] head = ReadN(s, 6);
            byte[] pdu = ReadN(s, (head[4] << 8) + head[5]);
            byte[] reply = ModbusAnswer(pdu);
            byte[] frame = new byte[6 + reply.Length];
            Array.Copy(head, frame, 4);
            frame[4] = (byte)(reply.Length >> 8);
            frame[5] = (byte)reply.Length;
            Array.Copy(reply, 0, frame, 6, reply.Length);
            Write(s, frame);
        }

        private void ServeRTU(Stream s)
        {
            // a frame ends with a silence on the line
            List<byte> frame = new List<byte>();
            int b = s.ReadByte();
            serial.ReadTimeout = 20;
            try
            {
                while (b >= 0)
                {
                    frame.Add((byte)b);
                    b = s.ReadByte();
                }
            }
            catch (TimeoutException) { }
            serial.ReadTimeout = SerialPort.InfiniteTimeout;
            byte[] f = frame.ToArray();
            if (f.Length < 4 || Crc16(f, f.Length - 2) != f[f.Length - 2] + (f[f.Length - 1] << 8))
            {
                Log(BitConverter.ToString(f).Replace("-", " "), "(bad CRC, no reply)");
                return;
            }
            byte[] reply = ModbusAnswer(f.Take(f.Length - 2).ToArray());
            byte[] outf = new byte[reply.Length + 2];
            Array.Copy(reply, outf, reply.Length);
            ushort crc = Crc16(reply, reply.Length);
            outf[reply.Length] = (byte)crc;
            outf[reply.Length + 1] = (byte)(crc >> 8);
            Write(s, outf);
        }

        private byte[] ModbusAnswer(byte[] req)
        {
            string reply = Answer(BitConverter.ToString(req).Replace("-", " "));
            // Any request missing from the table gets exception 01, whatever its address byte. A
            // Modbus device that follows the standard does not answer a serial broadcast (address
            // 0) or a frame addressed to another device.
            if (reply == null) return new byte[] { req[0], (byte)(req[1] | 0x80), 0x01 };
            return reply.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Convert.ToByte(x, 16)).ToArray();
        }

        private string Answer(string req)
        {
            string reply;
            lock (Requests) Requests.Add(req);
            if (!replies.TryGetValue(req, out reply)) reply = null;
            Log(req, reply);
            return reply;
        }

        private static void Log(string req, string reply)
        {
            Console.WriteLine("{0} => {1}", req, reply ?? "(not in table)");
        }

        private static void Write(Stream s, byte[] buf)
        {
            s.Write(buf, 0, buf.Length);
            s.Flush();
        }

        private static byte[] ReadN(Stream s, int n)
        {
            byte[] buf = new byte[n];
            for (int i = 0; i < n; i++)
            {
                int b = s.ReadByte();
                if (b < 0) throw new IOException("closed");
                buf[i] = (byte)b;
            }
            return buf;
        }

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

        public static void Main(string[] args)
        {
            List<string> a = args.ToList();
            string Arg(string name) { int i = a.IndexOf(name); return (i >= 0 && i + 1 < a.Count) ? a[i + 1] : null; }
            string file = Arg("--replies");
            if (file == null || (Arg("--tcp") == null && Arg("--serial") == null))
            {
                Console.WriteLine("usage: ModuleStandIn --tcp PORT | --serial PATH [--modbus] --replies FILE");
                Environment.Exit(2);
            }
            StandIn standIn = new StandIn(LoadReplies(File.ReadAllLines(file)), a.Contains("--modbus"));
            if (Arg("--tcp") != null) Console.WriteLine("listening on 127.0.0.1:{0}", standIn.ListenTcp(int.Parse(Arg("--tcp"))));
            else { standIn.ListenSerial(Arg("--serial")); Console.WriteLine("serving {0}", Arg("--serial")); }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
