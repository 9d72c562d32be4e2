using System;
using System.Net;
using System.Net.Sockets;
using System.IO.Ports;
using System.Threading;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class TransportTests
    {
        /// <summary>
        /// DCON over TCP (-1) and over the pty pair (0) share one table; "&gt;00A5" gives di 0xA5,
        /// and bits is filled lowest bit first, so 1010 0101 becomes 1,0,1,0,0,1,0,1.
        /// </summary>
        [Theory]
        [InlineData((short)-1)]
        [InlineData((short)0)]
        public void ReadDI_DCON(short transport)
        {
            using (Rig r = new Rig(transport, "@01 => >00A5"))
            {
                r.io.module.diCh = 8;
                r.io.module.doCh = 8;
                CmdDebug p = new CmdDebug("ReadDI");
                uint di = 0;
                byte[] bits = new byte[8];
                Assert.Equal(0, DIOProtocol.ReadDI(r.io, ref p, ref di, bits));
                Assert.Equal(0xA5u, di);
                Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, bits);
                Assert.Equal(new[] { "@01" }, r.Sent);
            }
        }

        [Theory]
        [InlineData((short)1)]
        [InlineData((short)3)]
        public void ReadDI_Modbus(short transport)
        {
            // Function 02 from address 0 for 8 inputs; the reply carries byte count 01 and data
            // A5, and p.rec keeps it as spaced hex.
            using (Rig r = new Rig(transport, "01 02 00 00 00 08 => 01 02 01 A5"))
            {
                r.io.module.diCh = 8;
                CmdDebug p = new CmdDebug("ReadDI");
                uint di = 0;
                byte[] bits = new byte[8];
                Assert.Equal(0, DIOProtocol.ReadDI(r.io, ref p, ref di, bits));
                Assert.Equal(0xA5u, di);
                Assert.Equal("01 02 01 A5", p.rec);
                Assert.Equal(new[] { "01 02 00 00 00 08" }, r.Sent);
            }
        }
    
        [Fact]
        public void NoReplyWithinTimeout_IsCommuErr()
        {
            // The OS completes the TCP handshake into the backlog, but nothing reads or writes, so
            // ReadDI waits out the 200 ms useTimeout and returns 1.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            CIO io = new CIO { useProtocol = -1, useTimeout = 200, ipPort = ((IPEndPoint)silent.LocalEndpoint).Port };
            CmdDebug p = new CmdDebug("ReadDI");
            uint di = 0;
            Assert.Equal(1, DIOProtocol.ReadDI(io, ref p, ref di, new byte[8]));
            silent.Stop();
        }

        [Fact]
        public void ModbusExceptionReply_IsCIO_NotSupport()
        {
            // With no table lines the request has no listed reply; ReadDI is expected to return
            // CIO_NotSupport rather than 1.
            using (Rig r = new Rig(3))
            {
                r.io.module.diCh = 8;
                CmdDebug p = new CmdDebug("ReadDI");
                uint di = 0;
                Assert.Equal((short)ErrorCode.CIO_NotSupport, DIOProtocol.ReadDI(r.io, ref p, ref di, new byte[8]));
            }
        }

        [Fact]
        public void RtuReplyWithBadCrc_IsRefused()
        {
            // listen false leaves PeerPath unserved, so the thread below plays the device.
            using (Rig r = new Rig(1, false))
            using (SerialPort peer = new SerialPort(r.PeerPath))
            {
                peer.Open();
                Thread answer = new Thread(() =>
                {
                    peer.ReadTimeout = 2000;
                    for (int i = 0; i < 8; i++) peer.ReadByte();   // 01 02 00 00 00 08 + CRC
                    // A valid frame body with two zero bytes in the CRC place; ReadDI must refuse
                    // it and return 1.
                    peer.Write(new byte[] { 0x01, 0x02, 0x01, 0xA5, 0x00, 0x00 }, 0, 6);
                });
                answer.Start();
                r.io.module.diCh = 8;
                CmdDebug p = new CmdDebug("ReadDI");
                uint di = 0;
                Assert.Equal(1, DIOProtocol.ReadDI(r.io, ref p, ref di, new byte[8]));
                // Joined after the assert so the port is not disposed while the thread may still
                // be writing.
                answer.Join();
            }
        }

        [Fact]
        public void OfflinePresetRoundTrip()
        {
            // No port or endpoint is set; the preset for counter 3 still comes back as written.
            CIO io = new CIO { isOffline = true, netAddress = 2 };
            CmdDebug p = new CmdDebug("Preset");
            uint preset = 0;
            Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(io, ref p, 3, 0x1234));
            Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(io, ref p, 3, ref preset));
            Assert.Equal(0x1234u, preset);
        }
    }
}
