// Reads a module's name, writes its DO and reads its DI.
//   dotnet run --project example -- --tcp 127.0.0.1:9000 | --serial /dev/ttyUSB0 [--modbus] [--address 1]
using System;
using System.Collections.Generic;
using LANNOTRA;

public static class Program
{
    public static void Main(string[] args)
    {
        List<string> a = new List<string>(args);
        // Gives the word after a flag, or null when the flag is missing or is the last argument,
        // so a trailing "--address" falls back to "1".
        string Arg(string name) { int i = a.IndexOf(name); return (i >= 0 && i + 1 < a.Count) ? a[i + 1] : null; }
        bool modbus = a.Contains("--modbus");
        CIO io = new CIO();
        // Text that is not a number, or is outside the short range, throws here.
        io.netAddress = Convert.ToInt16(Arg("--address") ?? "1");
        io.module.doCh = 8;
        io.module.diCh = 8;
        if (Arg("--tcp") != null)
        {
            // Splits at every ':', so the argument must be exactly HOST:PORT; a missing port makes
            // hp[1] throw.
            string[] hp = Arg("--tcp").Split(':');
            io.ipAddress = hp[0];
            io.ipPort = int.Parse(hp[1]);
            // TCP without --modbus gives -1 (DCON over a socket), with it 3 (Modbus TCP).
            io.useProtocol = (short)(modbus ? useProtocol.ModbusTCP : useProtocol.Default);
        }
        else if (Arg("--serial") != null)
        {
            io.comPort = Arg("--serial");
            // A serial device gives 1 (Modbus RTU) with --modbus, otherwise 0 (DCON).
            io.useProtocol = (short)(modbus ? useProtocol.Modbus : useProtocol.DCON);
        }
        else
        {
            Console.WriteLine("usage: Example --tcp HOST:PORT | --serial DEVICE [--modbus] [--address N]");
            return;
        }

        string name = string.Empty;
        short ret = Protocol.GetModuleName(io, ref name);
        Console.WriteLine("GetModuleName: ret {0}, name {1}", ret, name);

        CmdDebug p = new CmdDebug("WriteDO");
        // 0x5A is binary 01011010, so bits 1, 3, 4 and 6 of the written value are set.
        ret = DIOProtocol.WriteDO(io, ref p, 0x5A);
        Console.WriteLine("WriteDO:       ret {0}, cmd [{1}], rec [{2}]", ret, p.cmd, p.rec);

        p = new CmdDebug("ReadDI");
        uint di = 0;
        // One byte for each of the 8 input channels set above.
        byte[] bits = new byte[io.module.diCh];
        ret = DIOProtocol.ReadDI(io, ref p, ref di, bits);
        // The bits print in array order with no separator.
        Console.WriteLine("ReadDI:        ret {0}, cmd [{1}], rec [{2}], DI 0x{3:X2}, bits {4}", ret, p.cmd, p.rec, di, string.Join("", bits));
    }
}
