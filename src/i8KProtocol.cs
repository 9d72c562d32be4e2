/*
 * Builds ASCII command strings for I/O chassis units and their slot modules, sends each one
 * through IOAPI.doDCONCmd, and turns the reply text into a return code and, for queries, out
 * values. Every method follows the same path: it formats a command from the unit's netAddress, and
 * for slot commands also its slotLocate and a channel, stores that text in p.cmd, and sends it.
 * Only when the send returns 0 is the reply looked at; a first character of '!' means accepted,
 * and any other character gives ErrorCode.CIO_NotSupport. Reply data is read at fixed offsets
 * after a three-character header of '!' plus the two-digit address, so offset 3 holds the first
 * data character; GetSlotType instead expects '>' and reads from offset 1. The class keeps no
 * fields, and GetSlotIO reads s.type values that GetSlotType writes, so that SlotIO should go
 * through GetSlotType first.
 */
using System;

namespace LANNOTRA
{
    /// <summary>
    /// 共用 I/O 模块功能
    /// 不只支持8K一个系列 是I/O系列模组的通用协议功能
    /// </summary>
    public static class i8KProtocol
    {

        /// <summary>
	    /// 设置机箱2-9号插槽, 8KE3卡的组态地址
        /// 指因为使用的8KE3卡 所以通讯的地址都是设置在8KE3中

	    /// 进行组态功能后必须重新启动系统
	    /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">模块中具有多个通道的特殊I/O, 例如7021C...其余I/O设为 -1</param>
        /// <param name="tt">模块类型编码(MSB)</param>
        /// <param name="ff">模块类型编码(LSB)</param>
        /// <returns></returns>
        public static short Set8KConfig(CIO io, ref CmdDebug p,
            short chIndex, short tt, short ff)

        {
            // d holds the result code. Its initial -1 is always overwritten by the doDCONCmd
            // result before it is returned.
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // chIndex -1 selects the plain slot form. Any other value, other negatives included,
            // adds a C{chIndex} part. With netAddress 1, slot 2 and chIndex 1 the same type bytes
            // give "$01S2C1A030F".
            if (chIndex == -1)
            {
                // Each type byte is masked to its low 8 bits and written as two uppercase hex
                // digits. With netAddress 1, slot 2, tt 3 and ff 0x0F the command is "$01S2A030F",
                // and a tt of 0x1FF would be written as FF.
                cmd = string.Format("${0:X2}S{1:X1}A{2:X2}{3:X2}",
                io.netAddress, io.slotLocate,
                (tt & 0xff), (ff & 0xff));
            }
            else
            {
                //CxA时 模块是7021C类似 具有多组参数的模块
                cmd = string.Format("${0:X2}S{1:X1}C{2:X1}A{3:X2}{4:X2}",
                io.netAddress, io.slotLocate, chIndex,
                (tt & 0xff), (ff & 0xff));
            }
            // p is passed by ref, so it still carries this command text after the method returns,
            // whether or not the exchange succeeds.
            p.cmd = cmd;
            // rlen, inRecv and respTime are filled by reference. A non-zero result from the send
            // is returned unchanged, and inRecv is only indexed after a result of 0.
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                // Setting a configuration returns no data, so only the '!' marker is checked.
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            // The result is 0 when accepted, CIO_NotSupport for any other reply, or the send's own
            // non-zero code.
            return d;
        }

        /// <summary>
        /// 读出机箱2-9号插槽,8KE3卡的组态地址
        /// 
        ///判断模块类型的代码是｛TT,FF｝
        ///TT, e.g. 7017M的TT都是03
        ///FF这种定义TT需要多种功能 需要指定FF的定义范围来作区分
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">模块中具有多个通道的特殊I/O, 例如7021C...其余I/O设为 -1</param>
        /// <param name="tt">模块类型编码(MSB)</param>
        /// <param name="ff">模块类型编码(LSB)</param>
        /// <returns></returns>
        public static short Get8KConfig(CIO io, ref CmdDebug p,
            short chIndex, ref short tt, ref short ff)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // The read uses the same slot prefix and optional channel as Set8KConfig, with B in
            // place of A and no type bytes. For netAddress 1 and slot 2 this gives "$01S2B", or
            // "$01S2C1B" with chIndex 1.
            if (chIndex == -1)
            {
                cmd = string.Format("${0:X2}S{1:X1}B",
                    io.netAddress, io.slotLocate);
            }
            else
            {
                cmd = string.Format("${0:X2}S{1:X1}C{2:X1}B",
                    io.netAddress, io.slotLocate, chIndex);
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                // tt and ff are left as the caller passed them when the reply is not accepted. A
                // reply such as "!01030F" gives tt 3 and ff 15 once the "!01" header is skipped.
                if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                else
                {
                    // TT and FF are two hex digits each, as Set8KConfig writes them.
                    tt = Convert.ToInt16(inRecv.Substring(3, 2), 16);
                    // Substring throws ArgumentOutOfRangeException when the reply is shorter than
                    // 7 characters, and Convert throws FormatException on non-hex text. Neither is
                    // caught here.
                    ff = Convert.ToInt16(inRecv.Substring(5, 2), 16);
                    d = 0;
                }
            }

            return d;
        }

        /// <summary>
        /// 读取ET7000具有网络功能模块的网络组态参数配置
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="type">
        /// 0 => $AAXTI
        /// 1 => $AAXTM
        /// 2 => $AAXTG
        /// </param>
        /// <param name="configStr"></param>
        /// <returns></returns>
        public static short GetETConfig(CIO io, ref CmdDebug p,
            short type, ref string configStr)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // type 0, 1 and 2 map to the XTI, XTM and XTG queries, which carry only the address.
            // For netAddress 1, type 1 sends "$01XTM".
            switch (type)
            {
                case 0:
                    cmd = string.Format("${0:X2}XTI", io.netAddress);
                    break;
                case 1:
                    cmd = string.Format("${0:X2}XTM", io.netAddress);
                    break;
                case 2:
                    cmd = string.Format("${0:X2}XTG", io.netAddress);
                    break;
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                else
                {
                    // Everything after the three-character header is passed back as text without
                    // parsing, so configStr holds whatever layout the unit sends for that query.
                    configStr = inRecv.Substring(3);
                    d = 0;
                }
            }

            return d;
        }

        /// <summary>
        /// 写入8KE3的watch dog在eeporm中的data
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="add">EEPROM中地址</param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static short WriteWDTEEP(CIO io, ref CmdDebug p,
            short add, short data)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // Address and data are each masked to one byte and written as two hex digits after E1.
            // add 0x10 and data 5 on netAddress 1 give "~01E11005". Values above 255 lose their
            // high bits, so 0x110 is written as 10.
            cmd = string.Format("~{0:X2}E1{1:X2}{2:X2}",
                        (byte)io.netAddress,
                        (add & 0xff), (data & 0xff));
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                // The write reply carries no data, so only the '!' marker decides the result.
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 读取8KE3的watch dog在eeporm中的data
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="add">EEPROM中地址</param>
        /// <param name="data">读取的EEPROM中的值</param>
        /// <returns></returns>
        public static short ReadWDTEEP(CIO io, ref CmdDebug p,
            short add, ref short data)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // The read uses E0 and only the masked address, so "~01E010" reads address 0x10. For
            // the same add, ReadWDTEEP and WriteWDTEEP address the same byte.
            cmd = string.Format("~{0:X2}E0{1:X2}",
                (byte)io.netAddress,
                (add & 0xff));
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The EEPROM value follows the "!AA" header as two hex digits, as WriteWDTEEP
                    // writes it.
                    data = Convert.ToInt16(inRecv.Substring(3, 2), 16);
                    // data keeps its incoming value on any path that does not reach the parse
                    // above.
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }


            return d;
        }

        /// <summary>
        /// 对8KE3卡的参数配置   此指令关闭或打开watch dog的功能
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="status">
        /// WDT关闭[WDT功能]=0, 开启WDT[WDT功能]=1</param>
        /// <returns></returns>
        public static short SetWDTEEP_Enstatus(CIO io, ref CmdDebug p,
            short status)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // Only status 0 sends E3. Every other value, not just 1, sends E2, so for netAddress 1
            // the two commands are "~01E3" and "~01E2".
            if (status == 0)
            {
                cmd = string.Format("~{0:X2}E3",
                    (byte)io.netAddress);
            }
            else
            {
                cmd = string.Format("~{0:X2}E2",
                    (byte)io.netAddress);
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 写入管码 terminating WinPAC
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static short TerminateWinPac(CIO io, ref CmdDebug p)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // The command text is fixed and uses address 01 regardless of io.netAddress.
            cmd = "$01EX1";
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            // The 200 ms pause runs after every send, even a failed one, before the result is
            // examined, so each call blocks the calling thread for at least that long.
            System.Threading.Thread.Sleep(200);
            // A send failure returns at once with the send's code. On success the '!' check below
            // chooses between 0 and CIO_NotSupport.
            if (d != 0)
                return d;

            if (inRecv[0] == '!')
            {
                d = 0;
            }
            else
                d = (short)ErrorCode.CIO_NotSupport;

            return d;
        }

        /// <summary>
        /// 打开或关闭ETT功能
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="status">大于0=打开  其余=关闭</param>
        /// <returns></returns>
        public static short Enable30Count(CIO io, ref CmdDebug p, int status)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // Any status greater than 0 sends ETT1, and 0 or a negative value sends ETT0. Like
            // TerminateWinPac, both strings use the fixed address 01, not io.netAddress.
            if (status > 0)
            {
                cmd = "$01ETT1";
            }
            else
            {
                cmd = "$01ETT0";
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            // The same 200 ms pause follows the send whether or not it succeeded.
            System.Threading.Thread.Sleep(200);
            if (d != 0)
                return d;

            if (inRecv[0] == '!')
            {
                d = 0;
            }
            else
                d = (short)ErrorCode.CIO_NotSupport;

            return d;
        }

        /// <summary>
        /// 切换到指定插槽
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public static short WINChangeToSlot(CIO io, ref CmdDebug p)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // The slot number is written as one hex digit after Z, so netAddress 1 with slot 3
            // gives "$01Z3", and slots 10 to 15 become A to F.
            cmd = string.Format("${0:X2}Z{1:X1}",
                io.netAddress, io.slotLocate);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d != 0)
                return d;

            // No data is read back; the reply is only checked for the '!' marker.
            if (inRecv[0] == '!')
            {
                d = 0;
            }
            else
                d = (short)ErrorCode.CIO_NotSupport;

            return d;
        }

        /// <summary>
        /// 读取8K...的4个系统按键状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="skey">4个按键的状态</param>
        /// <returns></returns>
        public static short Get8KSystemKey(CIO io, ref CmdDebug p, short[] skey)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // skey must have at least four elements. The caller's array is filled in place, not
            // replaced, and entries stay unchanged when the reply is not accepted.
            cmd = string.Format("~{0:X2}K",
                io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The four key states are single decimal digits at offsets 3 to 6, so
                    // "!011001" gives keys 1, 0, 0 and 1. A non-digit at one of these positions
                    // makes Convert.ToInt16 throw FormatException.
                    skey[0] = Convert.ToInt16(inRecv.Substring(3, 1));
                    skey[1] = Convert.ToInt16(inRecv.Substring(4, 1));
                    skey[2] = Convert.ToInt16(inRecv.Substring(5, 1));
                    skey[3] = Convert.ToInt16(inRecv.Substring(6, 1));
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 清除8K...的系统按键状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="skey"></param>
        /// <returns></returns>
        public static short Set8KSystemKey(CIO io, ref CmdDebug p, short skey)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // skey is written as one hex digit after KC, so 2 gives "~01KC2" for netAddress 1. The
            // reply only confirms with '!'.
            cmd = string.Format("~{0:X2}KC{1:X1}",
                io.netAddress, skey);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 读取8K...的3个LED的状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="led">3个LED的状态</param>
        /// <returns></returns>
        public static short Get8KLED(CIO io, ref CmdDebug p, short[] led)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // led needs at least three elements and is filled in place only when the reply is
            // accepted.
            cmd = string.Format("~{0:X2}LR",
                io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The LED states are single decimal digits at offsets 3, 4 and 5, so "!01101"
                    // gives 1, 0 and 1.
                    led[0] = Convert.ToInt16(inRecv.Substring(3, 1));
                    led[1] = Convert.ToInt16(inRecv.Substring(4, 1));
                    led[2] = Convert.ToInt16(inRecv.Substring(5, 1));
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 设置8K...某个LED的开关
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="index">LED编号</param>
        /// <param name="onoff">0=关 1=开</param>
        /// <returns></returns>
        public static short Set8KLED(CIO io, ref CmdDebug p, short index, short onoff)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // index and onoff are each written as one hex digit, so LED 2 switched on at
            // netAddress 1 gives "~01L21". onoff is sent as given, with no check against 0 or 1.
            cmd = string.Format("~{0:X2}L{1:X1}{2:X1}",
                io.netAddress, index, onoff);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 获取8KW...的5位LED的状态, 并返回
        /// 所谓LED, 是说5位带符号的数值led[0]...
        /// 5位数的输出功能，此功能可以显示正负数字及小数点在内的数字。所谓5位数的意思，是指显示作业的最大值和最小值，5位数的值不能自由变动。
        /// 5位数功能时，不管数据输出在正数或负数时，必需先把LED显示装置的DIP开关设置在「5 Digits」的位置。
        /// 电源再次投入时，把显示的数据进行清除。
        /// 
        /// 输入:以asic码形式表示, 例如读全部显示内容, $01DR(CR)
        ///            5位数LED关闭情形时,
        ///            $01DR(CR)(计算机到8KConfigw传送 41 4363 30 20202020 3D-09*5) $ør
        ///            !013E38E38E(8KConfigw到计算机的传送) !     88888=*5 ør
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="led5">有5个数据的 每个数据表示一位LBC, 用string传出来</param>
        /// <returns></returns>
        public static short Get8K5LED(CIO io, ref CmdDebug p, string[] led5)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // led5 must hold at least five elements, and each receives one display character.
            cmd = string.Format("~{0:X2}DR",
                io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The five display characters sit at offsets 3 to 7. They are kept as
                    // one-character strings, not converted to numbers, so a sign or other
                    // non-digit character passes through unchanged.
                    led5[0] = inRecv.Substring(3, 1);
                    led5[1] = inRecv.Substring(4, 1);
                    led5[2] = inRecv.Substring(5, 1);
                    led5[3] = inRecv.Substring(6, 1);
                    led5[4] = inRecv.Substring(7, 1);
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 
        /// 8K...卡的7段显示灯是显示5位带符号的数字, 用5位数的value来传入写入程序中
        /// 此命令为将格式为asic码的五位数值写入LED, 其写入的格式为
        ///输入:以asic码格式写入格数为5位的十进位数值, 在显示时 这5位数最左边的1位为正负符号
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="led5">5位带符号的数值, 高位在前 低位在后</param>
        /// <returns></returns>
        public static short Set8K5LED(CIO io, ref CmdDebug p, string led5)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // led5 is inserted after DV exactly as given, with no check of its length or content,
            // so "+1234" on netAddress 1 gives "~01DV+1234".
            cmd = string.Format("~{0:X2}DV{1}",
                io.netAddress, led5);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 获得kernel的build时间
        /// 读回来的时间是Mar 20 2012 18:51:49
        /// 时间的具体格式根据build环境定义
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="dateStr">数据格式是: Mar 20 2012 18:51:49 以string读回来</param>
        /// <returns></returns>
        public static short GetBuidDate(CIO io, ref CmdDebug p,
            ref string dateStr)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // B carries only the address, as in "$01B". The rest of the reply after the header
            // becomes dateStr as raw text and is not parsed into a DateTime.
            cmd = string.Format("${0:X2}B",
                io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // dateStr keeps its incoming value when the reply is rejected or the send
                    // fails.
                    dateStr = inRecv.Substring(3);
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 用来获取OS soft version的管码
        /// 获得OS级的版本信息  注意 OS级不是指读取kernel的build时间
        /// 以string读回来
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="dateStr"></param>
        /// <returns></returns>
        public static short GetOSDate(CIO io, ref CmdDebug p,
            ref string dateStr)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // X0 carries only the address, as in "$01X0". As in GetBuidDate, the reply after the
            // three-character header is returned as raw text in dateStr.
            cmd = string.Format("${0:X2}X0",
                io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    dateStr = inRecv.Substring(3);
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 设置8K...卡LED模式为独立模式还是uplink模式
        /// 独立情形时： ~AADMS(CR) 让8K...变换成独立模式
        /// Uplink情形时：~AADMU(CR) 让8K...变换成uplink模式
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="mode">0=独立模式    1=uplink模式</param>
        /// <returns></returns>
        public static short Set8K5LEDMode(CIO io, ref CmdDebug p,
            short mode)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // Only mode 0 sends DMS, and any other value sends DMU, giving "~01DMS" or "~01DMU"
            // for netAddress 1.
            if (mode == 0)
            {
                cmd = string.Format("~{0:X2}DMS",
                    (byte)io.netAddress);
            }
            else
            {
                cmd = string.Format("~{0:X2}DMU",
                    (byte)io.netAddress);
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    d = 0;
                }
                else
                    d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 获得槽类型
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="s"></param>
        /// <returns></returns>
        public static short GetSlotType(CIO io, ref CmdDebug p,
            SlotIO s)
        {
            short d = -1;
            short index;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // cmdType is set to 100 on the caller's debug record before sending. GetSlotIO and
            // GetMCURealSlotID set the same value and Get_8K_AlarmStatus sets -1, while the other
            // methods leave cmdType as the caller left it.
            p.cmdType = 100;
            // T2 carries only the address, as in "$01T2".
            cmd = string.Format("${0:X2}T2",
                (byte)io.netAddress);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            // A send failure is returned before the reply is indexed.
            if (d != 0)
                return d;

            // This reply is checked for '>' instead of '!' and has no address header, so slot
            // types start at offset 1.
            if (inRecv[0] != '>') d = (short)ErrorCode.CIO_NotSupport;
            else
            {
                // There is one hex digit per slot for io.module.slotCount slots, so ">03F" gives
                // types 0, 3 and 15 for slots 0 to 2. s.type must hold at least slotCount entries,
                // and a reply shorter than slotCount + 1 characters makes Substring throw. Type 15
                // is the value GetSlotIO treats as a slot to skip.
                for (index = 0; index < io.module.slotCount; index++)
                {
                    s.type[index] = Convert.ToInt16(
                        inRecv.Substring(index + 1, 1), 16);
                }

                d = 0;
            }
            return d;
        }


        /// <summary>
        /// 获取8K系列卡的具体型号信息
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="s"></param>
        /// <param name="uType">
        /// 0 = $AAT (插槽0-3)
        /// 1 = $AAT1 (插槽4-7)
        /// 2 = $AAT3
        /// </param>
        /// <returns></returns>
        public static short GetSlotIO(CIO io, ref CmdDebug p,
            SlotIO s, short uType)
        {
            short d = -1;
            short index;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string sub = string.Empty;

            // cmdType 100 is set once, before whichever of the three queries runs.
            p.cmdType = 100;
            // uType selects one of three queries. Any other value sends nothing, leaves p.cmd
            // unchanged and returns the initial -1.
            switch (uType)
            {
                case 0:  //原库存使用的8K型号类型读取方式 
                    // uType 0 queries slots 0 to 3 with T, as in "$01T".
                    cmd = string.Format("${0:X2}T",
                        (byte)io.netAddress);
                    p.cmd = cmd;
                    d = IOAPI.doDCONCmd(io, p,
                        ref rlen, cmd, ref inRecv, ref respTime);
                    if (d != 0)
                        return d;

                    // A rejected reply stops here with CIO_NotSupport and leaves s.id untouched.
                    if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                    else
                    {

                        // The reply carries two characters per slot starting at offset 3, so slot
                        // n sits at 3 + n*2: slot 0 at offsets 3 and 4, slot 3 at offsets 9 and
                        // 10.
                        for (index = 0; index < 4; index++)
                        {
                            // A slot whose type is 15 gets id 0 without its characters being read,
                            // so s.type has to be filled by GetSlotType before this runs.
                            if (s.type[index] != 15)
                            {
                                sub = inRecv.Substring(3 + index * 2, 2);
                                // Three codes are special: "7H" becomes 127, "5T" becomes 95 and
                                // "FF" becomes 0. Any other pair is parsed as a decimal number, so
                                // "17" gives 17, and a pair with other letters throws
                                // FormatException.
                                if (sub == "7H") s.id[index] = 127;
                                else if (sub == "5T") s.id[index] = 95;
                                else if (sub == "FF") s.id[index] = 0;
                                else
                                {
                                    s.id[index] = Convert.ToInt16(sub);
                                }
                            }
                            else
                            {
                                s.id[index] = 0;
                            }
                        }
                        d = 0;
                    }
                    break;

                case 1:  //原库存使用的8K型号类型读取方式 
                    // uType 1 sends T1 and covers slots 4 to 7, as in "$01T1". Unlike uType 0, a
                    // send failure falls through to the break and is returned from the end.
                    cmd = string.Format("${0:X2}T1",
                        (byte)io.netAddress);
                    p.cmd = cmd;
                    d = IOAPI.doDCONCmd(io, p,
                        ref rlen, cmd, ref inRecv, ref respTime);
                    if (d == 0)
                    {
                        if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                        else
                        {
                            for (index = 4; index < 8; index++)
                            {
                                if (s.type[index] != 15)
                                {
                                    // Offsets restart at 3 for slot 4, so slot 4 reads offsets 3
                                    // and 4 and slot 7 reads 9 and 10. The special codes and the
                                    // type-15 skip are the same as for uType 0.
                                    sub = inRecv.Substring(3 + (index - 4) * 2, 2);
                                    if (sub == "7H") s.id[index] = 127;
                                    else if (sub == "5T") s.id[index] = 95;
                                    else if (sub == "FF") s.id[index] = 0;
                                    else
                                    {
                                        s.id[index] = Convert.ToInt16(sub);
                                    }
                                }
                                else
                                {
                                    s.id[index] = 0;
                                }
                            }
                            d = 0;
                        }
                    }
                    break;

                case 2:  //读取8KE...型号类型的管码方式
                    // uType 2 sends T3 and returns three characters per slot for all
                    // io.module.slotCount slots.
                    cmd = string.Format("${0:X2}T3",
                        (byte)io.netAddress);
                    p.cmd = cmd;
                    d = IOAPI.doDCONCmd(io, p,
                        ref rlen, cmd, ref inRecv, ref respTime);
                    if (d == 0)
                    {
                        if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                        else
                        {
                            for (index = 0; index < io.module.slotCount; index++)
                            {
                                // Slot n reads offset 3 + n*3, so slot 2 reads offsets 9 to 11,
                                // and s.id needs slotCount entries. Unlike uTypes 0 and 1, this
                                // branch does not consult s.type.
                                sub = inRecv.Substring(3 + index * 3, 3);
                                // "FFF" leaves the slot's current id as it is. Any other triple is
                                // parsed as decimal, so "017" gives 17.
                                if (sub == "FFF")
                                {
                                    if (s.id[index] == 0) s.id[index] = 0;
                                }
                                else
                                {
                                    s.id[index] = Convert.ToInt16(sub);
                                }
                            }
                            d = 0;
                        }
                    }
                    break;
            }
            return d;
        }


        /// <summary>
        /// 读取插槽的实际slot id
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotid"></param>
        /// <returns></returns>
        public static short GetMCURealSlotID(CIO io, ref CmdDebug p,
            ref string slotid)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // N after the slot digit asks about the slot given by io.slotLocate, as in "$01S3N".
            // The reply after the header is returned as text in slotid.
            cmd = string.Format("${0:X2}S{1:X1}N",
                (byte)io.netAddress, io.slotLocate);
            p.cmd = cmd;
            // cmdType takes the same value 100 as in GetSlotType and GetSlotIO.
            p.cmdType = 100;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] != '!') d = (short)ErrorCode.CIO_NotSupport;
                else
                {
                    slotid = inRecv.Substring(3);
                    d = 0;
                }
            }

            return d;
        }


        /// <summary>
        /// 描述8KE卡的7017M的报警mode设定
        /// 设定某通道是HIGH/LOW的alarm mode
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="mode">0=D  1=M  2=L</param>
        /// <returns></returns>
        public static short Set_8K_AlarmMode(CIO io, ref CmdDebug p,
            short chIndex, short hilo, short mode)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            // mode indexes this array directly, so it must be 0, 1 or 2. Any other value throws
            // IndexOutOfRangeException before anything is sent.
            string[] modeLetters = { "D", "M", "L" };


            string hilostr = string.Empty;

            // hilo 1 selects the HIGH alarm, and 0 or any other value selects LOW. The same
            // mapping is repeated in every alarm method below.
            if (hilo == 1) hilostr = "H";
            else hilostr = "L";


            // With netAddress 1, slot 3, channel 2, hilo 1 and mode 1 the command is "$01S3C2AHM".
            // The channel is one hex digit, so channel 10 is written as A.
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}{4}",
                (byte)io.netAddress, io.slotLocate, chIndex,
                hilostr, modeLetters[mode]);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 获取I/O报警模式
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="mode">0=D  1=M  2=L</param>
        /// <returns></returns>
        public static short Get_8K_AlarmMode(CIO io, ref CmdDebug p,
            short chIndex, short hilo, ref short mode)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";


            // The prefix is the same as in Set_8K_AlarmMode but without the mode letter, as in
            // "$01S3C2AH" for the HIGH mode of channel 2 in slot 3.
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}",
                (byte)io.netAddress, io.slotLocate, chIndex,
                hilostr);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The mode letter is at offset 3, and D, M and L give 0, 1 and 2. Any other
                    // letter leaves mode as the caller passed it, yet the method still returns 0.
                    if (inRecv.Substring(3, 1) == "D") mode = 0;
                    else if (inRecv.Substring(3, 1) == "M") mode = 1;
                    else if (inRecv.Substring(3, 1) == "L") mode = 2;
                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 设置I/O 报警使用的HIGH/LOW
        /// 描述8KE卡的7017M的报警enable/disable设定
        /// 
        /// 此处的Disable/Enable是针对HIGH/LOW的Control位的操作
        ///             也就是0 是表示HIGH/LOW Control位的off  1 是表示HIGH/LOW control位的on
        /// For HIGH/LOW alarm
        /// 例如 让(slot,ch) 的 High control位Enable
        /// for 8K: ${addr}S{slot}C{id}AHEE
        /// 例如 让(slot,ch) 的 Low control位Disable
        /// for 8K:  ${addr}S{slot}C{id}ALED
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="enStatus">DISABLE or ENABLE</param>
        /// <returns></returns>
        public static short Set_8K_AlarmEnStatus(CIO io, ref CmdDebug p,
            short chIndex, short hilo, short enStatus)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";

            // enStatus 0 appends ED and 1 appends EE, so "$01S3C2AHEE" enables the HIGH control
            // bit of channel 2 in slot 3.
            switch (enStatus)
            {
                case 0:
                    cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}ED",
                        (byte)io.netAddress, io.slotLocate, chIndex,
                        hilostr);
                    break;
                case 1:
                    cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}EE",
                        (byte)io.netAddress, io.slotLocate, chIndex,
                        hilostr);
                    break;
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 读取I/O报警时HIGH/LOW的enable状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="enstatus">DISABLE or ENABLE</param>
        /// <returns></returns>
        public static short Get_8K_AlarmEnStatus(CIO io, ref CmdDebug p, 
            short chIndex, short hilo, ref short enstatus)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";

            // The query ends in E with no letter after it, as in "$01S3C2ALE" for the LOW control
            // bit.
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}E",
                        (byte)io.netAddress, io.slotLocate, chIndex,
                        hilostr);

            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // Offset 3 holds D or E, giving 0 or 1. Any other character leaves enstatus
                    // unchanged while the method still returns 0.
                    if (inRecv.Substring(3, 1) == "D") enstatus = 0;
                    else if (inRecv.Substring(3, 1) == "E") enstatus = 1;
                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 清除报警的latch状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex"></param>
        /// <param name="hilo"></param>
        /// <returns></returns>
        public static short Clear_8K_AlarmLatch(CIO io, ref CmdDebug p,
            short chIndex, short hilo)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";

            // Clearing puts C{H/L} after the channel instead of A, so "$01S3C2CL" clears the LOW
            // latch of channel 2 in slot 3. The reply carries no data.
            cmd = string.Format("${0:X2}S{1}C{2:X1}C{3}",
                (byte)io.netAddress, io.slotLocate, chIndex, hilostr);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 设置某个I/O模块发生报警时 所要联机起来的第几台数字量I/O模块 第几个通道使自动执行
        /// 的命令
        /// 
        /// For HIGH/LOW alarm
        /// 是对于高低的操作 意思就是指高于设定值或低于设定值就工作
        /// HIGH/LOW Alarm Connection command
        /// $AASnCnA{H/L}CS{slot}C{ch}
        /// DOSlot或DOCh小于0时 断开连接 $AASnCnA{H/L}CS*C*
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="DOSlot">连接到的某个do的槽</param>
        /// <param name="DOCh">连接到的某个do的通道</param>
        /// <returns></returns>
        public static short Set_8K_AlarmConnection(CIO io, ref CmdDebug p,
            short chIndex, short hilo, short DOSlot, short DOCh)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";

            // Both DOSlot and DOCh must be 0 or more to create a link; if either is negative, the
            // * form is sent and the link is removed. With DOSlot 5 and DOCh 0 the command ends in
            // "AHCS5C0".
            if (DOSlot >= 0 && DOCh >= 0)
            {
                // DOSlot and DOCh are written as single hex digits, so values 10 to 15 appear as A
                // to F, and Get_8K_AlarmConnection reads them back as hex.
                cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}CS{4:X1}C{5:X1}",
                (byte)io.netAddress, io.slotLocate, chIndex,
                hilostr, DOSlot, DOCh);

            }
            else//断开连接
            {
                cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}CS*C*",
                            (byte)io.netAddress, io.slotLocate, chIndex,
                            hilostr);
            }
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 读取某个I/O模块发生报警时 所要联机起来的第几台DO模块 第几个通道自动执行
        /// 返回 * 时表示未连接 传出 -1
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="doslt">连接到的某个do的槽</param>
        /// <param name="doch">连接到的某个do的通道</param>
        /// <returns></returns>
        public static short Get_8K_AlarmConnection(CIO io, ref CmdDebug p,
            short chIndex, short hilo, ref short doslt, ref short doch)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";


            // R{H/L}C reads back the link made by Set_8K_AlarmConnection, as in "$01S3C2RHC" for
            // the HIGH alarm.
            cmd = string.Format("${0:X2}S{1}C{2:X1}R{3}C",
                (byte)io.netAddress, io.slotLocate, chIndex,
                hilostr);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The slot is at offset 4 and the channel at offset 6, one hex digit each. "*"
                    // means no link and gives -1.
                    if (inRecv.Substring(4, 1) == "*") doslt = -1;
                    else doslt = Convert.ToInt16(inRecv.Substring(4, 1), 16);

                    if (inRecv.Substring(6, 1) == "*") doch = -1;
                    else doch = Convert.ToInt16(inRecv.Substring(6, 1), 16);

                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

        /// <summary>
        /// 读取8KE卡的7017M的报警极限值
        /// 读取某个通道HIGH/LOW的设定值并转换成float型来表示
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="limit">读取得到的极限值</param>
        /// <returns></returns>
        public static short Get_8K_AlarmLimit(CIO io, ref CmdDebug p,
            short chIndex, short hilo, ref float limit)

        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";

            // R{H/L}U reads the limit that Set_8K_AlarmLimit writes with A{H/L}U, as in
            // "$01S3C2RHU".
            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}R{3}U",
                io.netAddress, io.slotLocate, chIndex,
                hilostr);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // The limit is the seven characters from offset 3, which are the sign, five
                    // digits and a point in Set_8K_AlarmLimit's layout, so "!01+12.500" gives
                    // 12.5. Convert.ToSingle throws FormatException on text that is not a number.
                    limit = Convert.ToSingle(inRecv.Substring(3, 7));
                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 读取某通道HIGH/LOW的报警状态
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex">1~8 AIC08 / AIC08T / AIC09</param>
        /// <param name="hialarm">1=HIGH有报警输出 0=没报警输出</param>
        /// <param name="loalarm">1=LOW有报警输出 0=没报警输出</param>
        /// <returns></returns>
        public static short Get_8K_AlarmStatus(CIO io, ref CmdDebug p,
                short chIndex, ref short hialarm, ref short loalarm)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;


            // cmdType is set to -1 for this query, unlike the 100 used by the slot queries.
            p.cmdType = -1;
            // One query returns both HIGH and LOW states, as in "$01S3C2S" for channel 2 in slot
            // 3.
            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}S",
                io.netAddress, io.slotLocate, chIndex);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // HIGH is the digit at offset 3 and LOW the digit at offset 4, so "!0110"
                    // gives hialarm 1 and loalarm 0.
                    hialarm = Convert.ToInt16(inRecv.Substring(3, 1));
                    loalarm = Convert.ToInt16(inRecv.Substring(4, 1));
                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 获得8017H的跳线设定 管码$AASnJ
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="jmp">读取设定值</param>
        /// <returns></returns>
        public static short Get_8017H_Jump(CIO io, ref CmdDebug p,
            ref short jmp)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;

            // J after the slot digit asks for the jumper setting, as in "$01S3J".
            cmd = string.Format("${0:X2}S{1:X1}J",
                io.netAddress, io.slotLocate);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!')
                {
                    // Only the single decimal digit at offset 3 is read; the rest of the reply is
                    // ignored.
                    jmp = Convert.ToInt16(inRecv.Substring(3, 1));
                    d = 0;
                }
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }


        /// <summary>
        /// 设置报警极限值
        /// $AASnCmA{H/L}U+xx.xxx
        /// $AASnCmA{H/L}U-xx.xxx
        /// 极限值先限制在量程范围内 小数位数由量程决定
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex"></param>
        /// <param name="rangeCode"></param>
        /// <param name="hilo">HIGH或者LOW alarm</param>
        /// <param name="limit"></param>
        /// <returns></returns>
        public static short Set_8K_AlarmLimit(CIO io, ref CmdDebug p,
            short chIndex, short rangeCode, short hilo, float limit)
        {
            short d = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd = string.Empty;
            string inRecv = string.Empty;
            string hilostr = string.Empty;
            string limitstr = string.Empty;
            int dmax = 0, dmin = 0;
            bool isbipolar = false;
            short isdp = 0;
            int dpidx = 0;
            short unit = 0;
            float tophld = 0;
            float lowhld = 0;

            if (hilo == 1) hilostr = "H";
            else hilostr = "L";


            // GetRangeLimit is given 1 and rangeCode and fills the range's bounds and unit through
            // its ref parameters. Only tophld, lowhld and unit are used afterwards.
            Protocol.GetRangeLimit(io, 1, rangeCode, ref tophld, ref lowhld,
                                ref unit, ref isbipolar, ref dmax, ref isdp,
                                ref dpidx, ref dmin);
            // Clamping keeps the value inside the range, so with bounds -10 and +10 a limit of
            // 12.5 is sent as 10 and -15 as -10.
            if (limit > tophld)
                limit = tophld;
            if (limit < lowhld)
                limit = lowhld;



            // unit sets the number of decimal places from 1 to 4, and the integer digits shrink to
            // match, so a value within the format's width becomes a sign, five digits and a point.
            // That is the seven characters Get_8K_AlarmLimit reads back.
            switch (unit)
            {
                case 1:
                    // Formatting Math.Abs and writing the sign separately keeps the sign in front
                    // of the zero padding. With unit 1, 3.2 becomes "+0003.2" and -3.2 becomes
                    // "-0003.2".
                    if (limit >= 0) limitstr = string.Format("+{0:0000.0}", Math.Abs(limit));
                    else limitstr = string.Format("-{0:0000.0}", Math.Abs(limit));
                    break;
                case 2:
                    // With unit 2, -3.2 becomes "-003.20".
                    if (limit >= 0) limitstr = string.Format("+{0:000.00}", Math.Abs(limit));
                    else limitstr = string.Format("-{0:000.00}", Math.Abs(limit));
                    break;
                case 3:
                    // With unit 3, 12.5 becomes "+12.500".
                    if (limit >= 0) limitstr = string.Format("+{0:00.000}", Math.Abs(limit));
                    else limitstr = string.Format("-{0:00.000}", Math.Abs(limit));
                    break;
                case 4:
                    // With unit 4, 0.25 becomes "+0.2500".
                    if (limit >= 0) limitstr = string.Format("+{0:0.0000}", Math.Abs(limit));
                    else limitstr = string.Format("-{0:0.0000}", Math.Abs(limit));
                    break;
            }


            // For netAddress 1, slot 3, channel 2, HIGH and 12.5 at unit 3, the full command is
            // "$01S3C2AHU+12.500".
            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}A{3}U{4}",
                io.netAddress, io.slotLocate, chIndex,
                hilostr, limitstr);
            p.cmd = cmd;
            d = IOAPI.doDCONCmd(io, p,
                ref rlen, cmd, ref inRecv, ref respTime);
            if (d == 0)
            {
                if (inRecv[0] == '!') d = 0;
                else d = (short)ErrorCode.CIO_NotSupport;
            }

            return d;
        }

    }

}
