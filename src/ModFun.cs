using System;

namespace LANNOTRA
{
    /// <summary>
    /// Modbus requests: each builds the frame, sets p.cmd, sends it through IOAPI.doModbusCmd,
    /// sets p.rec and p.responseTime, and fills the caller's array.
    /// </summary>
    public static class ModFun
    {
        /// <summary>
        /// Read count registers from addr (function 03 holding, 04 input).
        /// </summary>
        public static short modReadRegisters(CIO io, ref CmdDebug p, short func, ushort addr, short count, ushort[] reg)
        {
            byte[] rec = new byte[256];
            short ret = Send(io, ref p, string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, func, addr >> 8, addr & 0xFF, count), rec);
            if (ret != 0) return ret;
            for (int i = 0; i < count; i++)
                reg[i] = (ushort)((rec[3 + 2 * i] << 8) + rec[4 + 2 * i]);
            return 0;
        }

        /// <summary>
        /// Write one register (function 06).
        /// </summary>
        public static short modWriteInt(CIO io, ref CmdDebug p, ushort addr, short value)
        {
            return Send(io, ref p, string.Format("{0:X2} 06 {1:X2} {2:X2} {3:X2} {4:X2}", io.netAddress, addr >> 8, addr & 0xFF, (value >> 8) & 0xFF, value & 0xFF), new byte[256]);
        }

        /// <summary>
        /// Read count coils from addr (function 01 coils, 02 inputs) into byteCount bytes.
        /// </summary>
        public static short modReadCoils(CIO io, ref CmdDebug p, short func, ushort addr, short count, short byteCount, byte[] data)
        {
            byte[] rec = new byte[256];
            short ret = Send(io, ref p, string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, func, addr >> 8, addr & 0xFF, count), rec);
            if (ret != 0) return ret;
            Array.Copy(rec, 3, data, 0, Math.Min((int)byteCount, (int)rec[2]));
            return 0;
        }

        /// <summary>
        /// Write one coil (function 05).
        /// </summary>
        public static short modWriteSingleCoil(CIO io, ref CmdDebug p, ushort addr, bool value)
        {
            return Send(io, ref p, string.Format("{0:X2} 05 {1:X2} {2:X2} {3} 00", io.netAddress, addr >> 8, addr & 0xFF, value ? "FF" : "00"), new byte[256]);
        }

        /// <summary>
        /// Write count coils from addr (function 0F), byteCount data bytes.
        /// </summary>
        public static short modWriteCoils(CIO io, ref CmdDebug p, ushort addr, short count, short byteCount, byte[] data)
        {
            string cmd = string.Format("{0:X2} 0F {1:X2} {2:X2} 00 {3:X2} {4:X2}", io.netAddress, addr >> 8, addr & 0xFF, count, byteCount);
            for (int i = 0; i < byteCount; i++)
                cmd += string.Format(" {0:X2}", data[i]);
            return Send(io, ref p, cmd, new byte[256]);
        }

        private static short Send(CIO io, ref CmdDebug p, string cmd, byte[] rec)
        {
            short rlen = 0, respTime = 0;
            p.cmd = cmd;
            byte[] buf = Protocol.ModbusStrToByte(cmd);
            short ret = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref rlen, rec, ref respTime);
            p.rec = Protocol.ModbusByteToStr(rec, rlen);
            p.responseTime = respTime;
            return ret;
        }
    }
}
