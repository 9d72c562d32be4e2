using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LANNOTRA;
using ModuleStandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LANNOTRA.Tests
{
    /// <summary>
    /// A CIO joined to the module stand-in over a real transport: TCP on 127.0.0.1, or a socat
    /// pty pair for the serial ones. The table lines are "request => reply".
    /// </summary>
    public sealed class Rig : IDisposable
    {
        public readonly CIO io = new CIO();
        public readonly StandIn Device;
        private readonly Process socat;
        public readonly string PeerPath;

        /// <summary>useProtocol -1 (DCON over TCP), 0 (DCON serial), 1 (RTU) or 3 (Modbus TCP)</summary>
        public Rig(short useProtocol, params string[] table) : this(useProtocol, true, table) { }

        /// <summary>listen false: nothing serves the far end of the serial pair (PeerPath)</summary>
        public Rig(short useProtocol, bool listen, params string[] table)
        {
            io.useProtocol = useProtocol;
            io.useTimeout = 500;
            Device = new StandIn(StandIn.LoadReplies(table), useProtocol > 0);
            if (useProtocol == -1 || useProtocol == 3)
            {
                io.ipPort = Device.ListenTcp(0);
                return;
            }
            string dir = Directory.CreateTempSubdirectory("pty").FullName;
            socat = Process.Start(new ProcessStartInfo("socat",
                string.Format("pty,raw,echo=0,link={0}/a pty,raw,echo=0,link={0}/b", dir)) { RedirectStandardError = true });
            for (int i = 0; i < 100 && !(File.Exists(dir + "/a") && File.Exists(dir + "/b")); i++) Thread.Sleep(20);
            PeerPath = dir + "/b";
            if (listen) Device.ListenSerial(PeerPath);
            io.comPort = dir + "/a";
        }

        /// <summary>what reached the stand-in, one string a request</summary>
        public string[] Sent
        {
            get { lock (Device.Requests) return Device.Requests.ToArray(); }
        }

        public void Dispose()
        {
            Device.Stop();
            if (socat != null && !socat.HasExited) socat.Kill();
        }
    }
}
