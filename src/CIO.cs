using System;
using System.IO.Ports;
using System.Net.Sockets;

namespace LANNOTRA
{
    /// <summary>
    /// One I/O module as the protocol classes see it: its address on the bus, the slot it sits
    /// in, the protocol and transport that reach it, and its description (module).
    /// </summary>
    public class CIO
    {
        public short netAddress = 1;
        /// <summary>-1 for a standalone module, else the slot in the controller</summary>
        public short slotLocate = -1;
        /// <summary>-1 DCON over TCP, 0 DCON over a serial port, 1 Modbus RTU, 3 Modbus TCP</summary>
        public short useProtocol = 0;
        public bool isOffline = false;
        public bool wdtTimeout = false;
        /// <summary>reply timeout in ms</summary>
        public int useTimeout = 1000;
        /// <summary>pause after each sent command in ms</summary>
        public int delayTime = 0;
        public CModule module = new CModule();

        // serial transports (0, 1)
        public string comPort = string.Empty;
        public int baudRate = 9600;
        // TCP transports (-1, 3)
        public string ipAddress = "127.0.0.1";
        public int ipPort = 502;

        // the open transport, kept by IOAPI
        internal SerialPort serial;
        internal TcpClient tcp;
    }

    /// <summary>
    /// Description of a module: its type, name and channel counts.
    /// </summary>
    public class CModule
    {
        /// <summary>-1 (ModuleType.IO_CUMM) for a standalone module</summary>
        public short moduleType = (short)ModuleType.IO_CUMM;
        public string ID = string.Empty;
        public bool remote8K = false;
        public short doCh = 0;
        public short diCh = 0;
        public short cfCh = 0;
        public short aoCh = 0;
        public short aiCh = 0;
        public short pwmCh = 0;
        public short slotCount = 8;
    }

    /// <summary>
    /// The last command sent and the reply received, for display.
    /// </summary>
    public class CmdDebug
    {
        public string cmdName = string.Empty;
        public string cmd = string.Empty;
        public string rec = string.Empty;
        public int cmdType = (int)DCONCmdType.Need_Response;
        public short responseTime = 0;

        public CmdDebug(string cmdName)
        {
            this.cmdName = cmdName;
        }
    }

    /// <summary>
    /// Type and ID of the modules in the 8 slots of a controller.
    /// </summary>
    public class SlotIO
    {
        public short[] type = new short[8];
        public short[] id = new short[8];
    }

    public enum ModuleType { IO_CUMM = -1 }

    public enum ErrorCode { Normal = 0, CIO_NotSupport = 12, NotSupprot = 13, ConfigFile_GetError = 15 }

    public enum ErrCode { SUCCESS = 0 }

    public enum DCONCmdType { Need_Response = 1, Broadcast = 2 }

    public enum useProtocol { Default = -1, DCON = 0, Modbus = 1, ModbusTCP = 3 }

    public enum ConfigEventLevel { Cautious = 1 }
}
