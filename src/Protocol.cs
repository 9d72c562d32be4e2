using System;
using System.Collections.Generic;
using System.Text;

namespace LANNOTRA
{
    /// <summary>
    /// Helpers shared by the protocol classes: Modbus text/byte conversion, bit spreading, and the
    /// module queries (firmware, name, channel type code, range limits).
    /// </summary>
    public static class Protocol
    {
        /// <summary>
        /// "01 03 0a" to { 0x01, 0x03, 0x0A }
        /// </summary>
        public static byte[] ModbusStrToByte(string str)
        {
            string[] parts = str.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] buf = new byte[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                buf[i] = Convert.ToByte(parts[i], 16);
            return buf;
        }

        /// <summary>
        /// the first n bytes as "01 03 0A"
        /// </summary>
        public static string ModbusByteToStr(byte[] buf, int n)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < n; i++)
                sb.AppendFormat(i == 0 ? "{0:X2}" : " {0:X2}", buf[i]);
            return sb.ToString();
        }

        /// <summary>
        /// bit i of value to bits[i] as 0/1
        /// </summary>
        public static void toBinary(uint value, int count, byte[] bits)
        {
            for (int i = 0; i < count; i++)
                bits[i] = (byte)((value >> i) & 1);
        }

        /// <summary>
        /// Firmware version ($AAF)
        /// </summary>
        public static short GetFirmware(CIO io, ref string firmware)
        {
            return DCONQuery(io, "F", ref firmware);
        }

        /// <summary>
        /// Module name: DCON $AAM, Modbus function 46 sub-function 00 (the name in the data bytes
        /// after the sub-function, two hex digits a byte).
        /// </summary>
        public static short GetModuleName(CIO io, ref string name)
        {
            if (io.useProtocol < 1) return DCONQuery(io, "M", ref name);
            CmdDebug p = new CmdDebug("GetModuleName");
            short rlen = 0, respTime = 0;
            byte[] rec = new byte[256];
            p.cmd = string.Format("{0:X2} 46 00", io.netAddress);
            byte[] buf = ModbusStrToByte(p.cmd);
            short ret = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref rlen, rec, ref respTime);
            if (ret == 0) name = BitConverter.ToString(rec, 3, rlen - 3).Replace("-", "");
            return ret;
        }

        private static short DCONQuery(CIO io, string cmdChar, ref string value)
        {
            CmdDebug p = new CmdDebug(cmdChar);
            short len = 0, respTime = 0;
            string reply = string.Empty;
            p.cmd = string.Format("${0:X2}{1}", io.netAddress, cmdChar);
            short ret = IOAPI.doDCONCmd(io, p, ref len, p.cmd, ref reply, ref respTime);
            if (ret != 0) return ret;
            if (reply[0] != '!' || reply.Length < 3) return (short)ErrorCode.CIO_NotSupport;
            value = reply.Substring(3);
            return 0;
        }

        /// <summary>
        /// Type code of an analog channel (Modbus holding register 0x1A0 + channel)
        /// </summary>
        public static short SetChTypeCode(CIO io, ref CmdDebug p, short chIndex, byte tt)
        {
            return ModFun.modWriteInt(io, ref p, (ushort)(0x1A0 + chIndex), tt);
        }

        public static short GetChTypeCode(CIO io, ref CmdDebug p, short chIndex, ref byte tt)
        {
            ushort[] reg = new ushort[1];
            short ret = ModFun.modReadRegisters(io, ref p, 3, (ushort)(0x1A0 + chIndex), 1, reg);
            if (ret == 0) tt = (byte)reg[0];
            return ret;
        }

        // type code: top, low, decimals
        private static readonly Dictionary<int, float[]> ranges = new Dictionary<int, float[]>
        {
            { 0x00, new float[] { 15f, -15f, 3 } },      // ±15 mV
            { 0x01, new float[] { 50f, -50f, 3 } },      // ±50 mV
            { 0x02, new float[] { 100f, -100f, 2 } },    // ±100 mV
            { 0x03, new float[] { 500f, -500f, 2 } },    // ±500 mV
            { 0x04, new float[] { 1f, -1f, 4 } },        // ±1 V
            { 0x05, new float[] { 2.5f, -2.5f, 4 } },    // ±2.5 V
            { 0x06, new float[] { 20f, -20f, 3 } },      // ±20 mA
            { 0x07, new float[] { 20f, 4f, 3 } },        // 4~20 mA
            { 0x08, new float[] { 10f, -10f, 3 } },      // ±10 V
            { 0x09, new float[] { 5f, -5f, 4 } },        // ±5 V
            { 0x0A, new float[] { 1f, -1f, 4 } },        // ±1 V
            { 0x0B, new float[] { 500f, -500f, 2 } },    // ±500 mV
            { 0x0C, new float[] { 150f, -150f, 2 } },    // ±150 mV
            { 0x0D, new float[] { 20f, -20f, 3 } },      // ±20 mA
            { 0x1A, new float[] { 20f, 0f, 3 } },        // 0~20 mA
        };

        /// <summary>
        /// Range of an analog type code: top, low, decimals (unit); 13 for an unknown code.
        /// </summary>
        public static short GetRangeLimit(CIO io, short fmt, short rangeCode, ref float top, ref float low,
            ref short unit, ref bool isbipolar, ref int dmax, ref short isdp, ref int dpidx, ref int dmin)
        {
            float[] r;
            if (!ranges.TryGetValue(rangeCode, out r)) return (short)ErrorCode.NotSupprot;
            top = r[0];
            low = r[1];
            unit = (short)r[2];
            isbipolar = low < 0;
            isdp = (short)(unit > 0 ? 1 : 0);
            dpidx = unit;
            dmax = (int)Math.Round(top * Math.Pow(10, unit));
            dmin = (int)Math.Round(low * Math.Pow(10, unit));
            return 0;
        }
    }
}
