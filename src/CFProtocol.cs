/*
 * Builds, sends and decodes the commands of a counter and frequency module, one public static
 * method per setting or reading, with no state of its own. Each method picks its path from
 * io.useProtocol. Values -1 and 0 send an ASCII command through IOAPI.doDCONCmd and check the
 * first character of the reply. Values 1 and 3 write a Modbus frame as spaced hex text into p.cmd,
 * turn it into bytes with Protocol.ModbusStrToByte and send it through IOAPI.doModbusCmd. On
 * either path p carries the command text out and the reply text and response time back, and the
 * short result is 0 on success or a numeric error code. Many ASCII setters also keep their command
 * body in OffLineIO under a fixed entry name, and the matching getter rebuilds a reply from that
 * entry when offline and rewrites it after a live read, so each setter and getter pair must agree
 * on the entry name and the offsets of the stored text.
 */
using System;
using System.Threading;

namespace LANNOTRA
{
    /// <summary>
    /// CF-110 自訂義命令函數
    /// </summary>
    public static class CFProtocol
    {
        #region 頻率/計數器模組 相關函數
        /// <summary>
        /// 取得計數器讀值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="fmt">讀取格式 (0:DEC; 1:HEX)</param>
        /// <param name="CFVal">計數器讀值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetCounter_Freq_CF(CIO io, ref CmdDebug p, short chIndex, short fmt, ref int CFVal)
        {
            // rlen and respTime are outputs of the transport call. respTime reaches p.responseTime
            // only on the paths that get a reply; offline and early-failure paths leave the
            // caller's previous value in p.
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            // p.cmdType is reset to -1 at the start of this read, so the Broadcast value that
            // SetSync and SetSyncData leave in p does not carry over to it. Setters that do not
            // reset cmdType pass on whatever value p already holds.
            p.cmdType = -1;

            // A useProtocol below 1 takes the ASCII path. Every other value, not only 1 and 3,
            // takes the Modbus branch here, because this read tests with an if rather than
            // switching on exact protocol values as the setters do.
            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;                
                // moduleType -1 marks a standalone module, addressed by netAddress alone; any
                // other value adds slot and channel fields. For address 1 and channel 3 the
                // standalone command is "#013", and with slot 2 the slot form is "#01S2C3". Both
                // use one hex digit for the channel, so channels 0 to 15 fit the field.
                if (io.module.moduleType == -1)
                {
                    cmd = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                }
                else
                {
                    cmd = "#" + String.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }

                // p.cmd is set before the offline test, so an offline call still leaves the
                // command text in p for display.
                p.cmd = cmd;
                // Offline nothing is sent and nothing is read from the offline store. The call
                // succeeds with a reading of 0, and p.rec and p.responseTime keep whatever they
                // held before the call.
                if (io.isOffline)
                {
                    cmdErr = (short)0;
                    CFVal = 0;
                }
                else
                {
                    // A nonzero transport result is returned at once, before p.rec or
                    // p.responseTime are written, so the caller sees the code but no reply text on
                    // this path.
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                    if (cmdErr != (short)0) return cmdErr;
                    if (cmdErr == (short)0)
                    {
                        p.responseTime = respTime;
                        p.rec = resp;
                        // A counter reading reply starts with '>', not the '!' that setters
                        // expect; any other first character gives 12 and leaves CFVal unchanged.
                        // The check reads resp[0], so the transport must hand back at least one
                        // character whenever it reports 0.
                        if (resp[0] != '>') { cmdErr = (short)12; }
                        else
                        {
                            // fmt 0 parses the eleven characters after '>' as a decimal number,
                            // and a value outside the Int32 range makes Convert throw
                            // OverflowException. Any other fmt parses eight hex digits;
                            // Convert.ToInt32 with base 16 treats them as two's complement, so
                            // "FFFFFFFF" gives -1. A reply shorter than the field it parses makes
                            // Substring throw.
                            if (fmt == 0) CFVal = Convert.ToInt32(resp.Substring(1, 11));
                            else CFVal = Convert.ToInt32(resp.Substring(1, 8), 16);
                            cmdErr = 0;
                        }
                    }
                }

                return cmdErr;
            }
            else
            {
                // Function code 0x03 reads holding registers. Each channel owns two registers
                // starting at chIndex*2, and only the low byte of the address is formatted, so its
                // high byte is always 00. Channel 3 at address 1 gives "01 03 00 06 00 02".
                byte cmdtemp = 0x03;
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, chIndex * 2);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                // doModbusCmd fills rsp and rlen. The reply data starts at rsp[3], after the
                // address, function and byte-count bytes, so a two-register read uses rsp[3] to
                // rsp[6].
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)ErrCode.SUCCESS)
                {
                    // The first register is the low word and the second the high word, each sent
                    // high byte first. Bytes 12 34 00 01 in rsp[3..6] give 0x00011234, which is
                    // 70196. The uint sum is cast to int, so a high word of 0x8000 or more gives a
                    // negative reading.
                    CFVal = (int)(((uint)rsp[3] << 8) + (uint)rsp[4] + ((uint)rsp[5] << 24) + ((uint)rsp[6] << 16));
                    cmdErr = 0;
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return 0;
                }
                else
                {
                    // On failure p.rec still receives the reply bytes as text and p.responseTime
                    // the measured time, so a caller can inspect what came back along with the
                    // error code.
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return cmdErr;
                }
            }
        }

        /// <summary>
        ///取得同步計數的Ｚ格式計數器讀值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="CFVal">同步計數的Z格式讀值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetSynEncoderData_CF(CIO io, ref CmdDebug p, short chIndex, ref int CFVal)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            // Reset as in GetCounter_Freq_CF, so a Broadcast value left in p by a sync command
            // does not reach this read.
            p.cmdType = -1;

            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;                
                // Only the standalone form exists, "$AAZn" with one hex channel digit; address 1
                // and channel 2 give "$01Z2". A slot module returns 13 before p.cmd is written, so
                // nothing is sent and p keeps its earlier text.
                if (io.module.moduleType == -1)
                {
                    cmd = "$" + String.Format("{0:X2}Z", io.netAddress) + String.Format("{0:X1}", chIndex);
                }
                else
                {
                    return 13;
                }
                p.cmd = cmd;
                // Offline the Z reading is 0 and the reply fields of p are left untouched; no
                // stored entry is consulted.
                if (io.isOffline)
                {
                    cmdErr = (short)0;
                    CFVal = 0;
                }
                else
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                    // A transport error is returned before any reply field of p is written.
                    if (cmdErr != (short)0) return cmdErr;

                    if (cmdErr == (short)0)
                    {
                        p.responseTime = respTime;
                        p.rec = resp;
                        // Like the counter read, the Z reply starts with '>'. The value is the
                        // eight hex digits after it, read by Convert.ToInt32 as two's complement,
                        // so a reply from "80000000" upward gives a negative value.
                        if (resp[0] != '>') { cmdErr = (short)12; }
                        else
                        {
                            CFVal = Convert.ToInt32(resp.Substring(1, 8), 16);

                            cmdErr = 0;
                        }
                    }
                }

                return cmdErr;
            }
            else
            {
                // The Modbus branch sends the same frame as GetCounter_Freq_CF: two holding
                // registers from chIndex*2, decoded low word first. Both methods therefore return
                // the same number over Modbus; only the ASCII path asks for the Z value.
                byte cmdtemp = 0x03;
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, chIndex * 2);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)ErrCode.SUCCESS)
                {
                    // Example: rsp[3..6] = FF FF FF FF builds 0xFFFFFFFF, which the int cast turns
                    // into -1.
                    CFVal = (int)(((uint)rsp[3] << 8) + (uint)rsp[4] + ((uint)rsp[5] << 24) + ((uint)rsp[6] << 16));
                    cmdErr = 0;
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return cmdErr;
                }
            }
        }
        
        /// <summary>
        /// 取得浮點數格式計數器讀值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="CFVal">浮點數計數器讀值</param>
        /// <returns>命令執行的結果</returns>
        public static short FloatFreq_CF(CIO io, ref CmdDebug p, short chIndex, ref float CFVal)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            p.cmdType = -1;

            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;
                // The command text is the same "#AAN" or "#AASsCn" that GetCounter_Freq_CF sends;
                // only the decoding of the reply differs, taking eight characters after '>' as a
                // float.
                if (io.module.moduleType == -1)
                {
                    cmd = "#" + String.Format("{0:X2}", io.netAddress) + String.Format("{0:X1}", chIndex);
                }
                else
                {
                    cmd = "#" + String.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                // Offline the reading is 0.0f, nothing is sent, and p.rec and p.responseTime keep
                // their earlier values.
                if (io.isOffline)
                {
                    cmdErr = (short)0;
                    CFVal = 0.0f;
                }
                else
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                    // A transport error returns at once with the reply fields of p unchanged.
                    if (cmdErr != (short)0) return cmdErr;

                    if (cmdErr == (short)0)
                    {
                        p.responseTime = respTime;
                        p.rec = resp;
                        // A reply not led by '>' gives 12 and leaves CFVal as the caller passed
                        // it.
                        if (resp[0] != '>') { cmdErr = (short)12; }
                        else
                        {
                            // The module writes '.' as the decimal point, whatever the host's
                            // culture, so the reply is parsed with the invariant culture.
                            CFVal = Convert.ToSingle(resp.Substring(1, 8), System.Globalization.CultureInfo.InvariantCulture);

                            cmdErr = 0;
                        }
                    }
                }

                return cmdErr;
            }
            else            
            {
                // Same function code and register pair as the integer read; only the meaning of
                // the 32 bits differs.
                byte cmdtemp = 0x03;
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, chIndex * 2);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                // The one-element arrays let Buffer.BlockCopy move the four bytes of the uint into
                // the float with no numeric conversion.
                float[] fTemp = new float[1];
                uint[] iTemp = new uint[1];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);

                if (cmdErr == (short)ErrCode.SUCCESS)
                {
                    // The 32-bit pattern is assembled low word first, exactly as in the integer
                    // reads.
                    iTemp[0] = ((uint)rsp[3] << 8) + (uint)rsp[4] + ((uint)rsp[5] << 24) + ((uint)rsp[6] << 16);
                    // BlockCopy copies four bytes, reinterpreting the bits as an IEEE 754 single.
                    // rsp[3..6] = 00 00 3F 80 builds 0x3F800000, which reads as 1.0f; 00 00 41 20
                    // builds 0x41200000, which reads as 10.0f.
                    Buffer.BlockCopy(iTemp, 0, fTemp, 0, 4);
                    CFVal = fTemp[0];
                    cmdErr = 0;
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return cmdErr;
                }
            }
        }

        /// <summary>
        /// 檢查頻率/計數器溢位狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="fmt">讀取格式 (0:DEC; 1:HEX)</param>
        /// <param name="OVal">計數器溢位狀態</param>
        /// <returns>命令執行的結果</returns>
        public static short Get_CF_Overflow(CIO io, ref CmdDebug p, short chIndex, short fmt, ref short OVal)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            p.cmdType = -1;


            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // An 8-channel standalone module sends "$AA7" with no channel digit, except
                    // when its ID contains "7088"; that case, and every standalone module with
                    // another channel count, sends the per-channel form "$AA7n". A slot module
                    // always sends "$AASsCn7".
                    if (io.module.cfCh == 8)
                    {
                        if (io.module.ID.IndexOf("7088") >= 0)
                        {
                            cmd = String.Format("${0:X2}7{1:X1}", io.netAddress, chIndex);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}7", io.netAddress);
                        }
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}7{1:X1}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}C{2:X1}7", io.netAddress, io.slotLocate, chIndex);
                }

                p.cmd = cmd;
                // Offline no store is read: the overflow state is 0 and the call succeeds without
                // touching the reply fields of p.
                if (io.isOffline)
                {
                    cmdErr = (short)0;
                    OVal = 0;
                }
                else
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                    
                    // A transport error returns at once, before p.rec is written.
                    if (cmdErr != (short)0) return cmdErr;
                    if (cmdErr == (short)0)
                    {
                        p.responseTime = respTime;
                        p.rec = resp;
                        // Overflow replies start with '!', not the '>' of the counter reads; any
                        // other first character gives 12 and OVal keeps its earlier value.
                        if (resp[0] != '!') { cmdErr = (short)12; }
                        else
                        {
                            // The ID test is a substring search, so any ID holding "84" reads two
                            // hex digits after the three-character "!AA" head, whatever fmt says.
                            if (io.module.ID.IndexOf("84") >= 0)
                            {
                                OVal = Convert.ToInt16(resp.Substring(3, 2), 16);
                            }
                            else
                            {
                                // fmt 0 reads six decimal digits, and Convert.ToInt16 throws
                                // OverflowException above 32767. A hex read takes one digit for a
                                // 2-channel module and two otherwise, so reply "!01A3" from an
                                // 8-channel module gives 0xA3, which is 163.
                                if (fmt == 0) OVal = Convert.ToInt16(resp.Substring(3, 6));
                                else
                                {
                                    if (io.module.cfCh == 2)
                                        OVal = Convert.ToInt16(resp.Substring(3, 1), 16);
                                    else
                                        OVal = Convert.ToInt16(resp.Substring(3, 2), 16);
                                }
                            }
                            cmdErr = 0;
                        }
                    }
                }

                return cmdErr;
            }
            else
            {
                // Function 0x01 reads one coil at 64+chIndex, written as hex, so channel 2 at
                // address 1 gives "01 01 00 42 00 01".
                byte cmdtemp = 0x01;
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, cmdtemp, 64+chIndex); 
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)ErrCode.SUCCESS)
                {
                    // rsp[3] is the first coil byte; with one coil requested, bit 0 is the
                    // overflow coil of the channel asked for and the rest of the byte is padding
                    // under Modbus coil packing.
                    OVal = rsp[3];
                    cmdErr = 0;
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    return cmdErr;
                }
            }
        }

        /// <summary>
        /// 設定預設溢位計數器數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="preset">預設溢位計數器數值</param>
        /// <returns>命令執行的結果</returns>
        public static short SetPresetCounterValue_CF(CIO io, ref CmdDebug p, short chIndex, uint preset)
        {
            // cmdErr starts at 0 and is overwritten by the store step, the transport call and the
            // reply check, in that order; the last step to run decides the result.
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;
            String cmdName;

            // Both -1 and 0 select the ASCII path.
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The preset always goes out as eight uppercase hex digits after 'P'
                            // and the channel digit; preset 255 on channel 1 at address 1 gives
                            // "@01P1000000FF".
                            cmd = String.Format("@{0:X2}P{1:X1}{2:X8}", io.netAddress, chIndex, preset);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}C{2:X1}P{3:X8}", io.netAddress, io.slotLocate, chIndex, preset);
                        }
                        p.cmd = cmd;
                        // The store runs for a slot module, or for any module while offline,
                        // unless remote8K is set. The lead code passed to SetCmd is the hex of
                        // cmd[0], so the '@' lead is stored as "40".
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            // The body of the standalone command is stored, also for a slot
                            // module, as GetPresetCounterValue_CF reads it. For example,
                            // "@01P000001234" stores "P000001234".
                            tempCmd = String.Format("P{0:X1}{1:X8}", chIndex, preset);
                            cmdName = String.Format("CH{0}_PRESET_COUNTER", chIndex);
                            // SetCmd takes offLinekeep by reference and leaves it negative when
                            // nothing was stored, which maps to 15. Its return value becomes resp
                            // and stands in for the module's reply when offline.
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        // Online, the transport result replaces the 15 from the store step, so a
                        // store failure is reported only while offline; the live call also
                        // replaces the resp that SetCmd returned.
                        if (!io.isOffline)
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            // A write reply must start with '!'. Offline this tests the text
                            // SetCmd returned; with remote8K set and offline, no store ran, resp
                            // is still empty and resp[0] cannot be read.
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x10;
                    // 立即指

                    ushort tempval = 0;
                    // The four data bytes are the two registers in the order the getter reads them
                    // back: low word first, each word high byte first.
                    byte onebyte1 = 0, onebyte2 = 0, onebyte3 = 0, onebyte4 = 0;// 存放發送命令字串的臨時byte 
                    // For preset 100000 = 0x000186A0 the low word 0x86A0 gives bytes 86 A0 and the
                    // high word 0x0001 gives 00 01.
                    tempval = (ushort)(preset % 65536);
                    onebyte1 = (byte)(tempval / 256 & 0xFF);
                    onebyte2 = (byte)(tempval % 256 & 0xFF);
                    tempval = (ushort)(preset / 65536);
                    onebyte3 = (byte)(tempval / 256 & 0xFF);
                    onebyte4 = (byte)(tempval % 256 & 0xFF);
                    // Function 0x10 writes two registers from 0x60+chIndex*2 with a byte count of
                    // 4. Channel 1 with the preset above at address 1 gives "01 10 00 62 00 02 04
                    // 86 A0 00 01". Only the low address byte is formatted, so the high byte is
                    // always 00.
                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, cmdtemp, 0x60 + (chIndex * 2), onebyte1, onebyte2, onebyte3, onebyte4);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        // Both outcomes copy the reply into p.rec and the time into
                        // p.responseTime; only success forces cmdErr to 0, and a failure keeps the
                        // transport's code.
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    // useProtocol values other than -1, 0, 1 and 3 send nothing, leave p untouched
                    // and return 13.
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得預設溢位計數器數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="preset">預設溢位計數器數值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetPresetCounterValue_CF(CIO io, ref CmdDebug p, short chIndex, ref uint preset)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // The read has no value field: "@AAGn" for a standalone module and "@AASsCnG"
                    // in a slot.
                    cmd = String.Format("@{0:X2}G{1:X1}", io.netAddress, chIndex);
                }
                else
                {
                    cmd = String.Format("@{0:X2}S{1:X1}C{2:X1}G", io.netAddress, io.slotLocate, chIndex);
                }

                p.cmd = cmd;
                // The stored entry is read under the same condition the setter stores it, and
                // under the same name, CHn_PRESET_COUNTER; changing one name without the other
                // breaks the offline read.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Format("CH{0}_PRESET_COUNTER", chIndex);
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    // An empty entry or a negative offLinekeep gives 15 and leaves resp empty.
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        // The reply lead is the character whose hex code is the two digits just
                        // before the entry's last character. For an entry written below, ending in
                        // "21F", those digits are "21", so the lead is '!'.
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        // Offset 4 skips the three-character head plus the channel digit of the
                        // form written below, for example "40P0", leaving the eight preset digits.
                        String tempValue = tempData.Substring(4, 8);
                        // The rebuilt text has the live reply's shape: lead, two-digit address,
                        // value. The entry "40P00000123421F" at address 1 becomes "!0100001234",
                        // which the parse below reads as 0x1234, that is 4660.
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                // Online, the live call overwrites both resp and cmdErr, so the stored lookup
                // above decides the result only while offline.
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Eight hex digits after "!AA". Convert.ToUInt32 keeps all 32 bits, so
                        // "FFFFFFFF" gives 4294967295 with no sign.
                        preset = Convert.ToUInt32(resp.Substring(3, 8), 16);
                        // After a successful read the entry of a slot module is rewritten from the
                        // reply, keeping the store in step with the device; offline this writes
                        // back what was just read from it.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("CH{0}_PRESET_COUNTER", chIndex);
                            // GetCmd runs here for the index it leaves in offLinekeep, which
                            // UpdateCmd needs; its returned text is replaced on the next line.
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            // The new entry is "40P", the channel in decimal, everything in the
                            // reply after the address, and "21F". The offsets read above, 4 for
                            // the value and the two digits before the last character for the lead,
                            // depend on this layout.
                            tempData = "40P" + chIndex.ToString() + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x03;  // 讀取Holding Register

                // Function 0x03 reads the two preset registers at 0x60+chIndex*2, the pair
                // SetPresetCounterValue_CF writes.
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, 0x60 + (chIndex * 2));
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                // On success rsp[3..6] are combined low word first. The int arithmetic passes
                // Int32.MaxValue when rsp[5] is 128 or more; in an unchecked build the sum wraps
                // and the uint cast restores the 32-bit value, so 00 00 FF FF gives 0xFFFF0000.
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    preset = (uint)(rsp[3] * 256 + rsp[4] + (rsp[5] * 16777216) + (rsp[6] * 65536));
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        ///  設定搏取計數的最大數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="max">搏取計數的最大數值</param>
        /// <returns>命令執行的結果</returns>
        public static short SetMaxCounter_CF(CIO io, ref CmdDebug p, short chIndex, uint max)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;
            String cmdName;

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The max goes out after command digit 3 as eight hex digits; 1000 on
                            // channel 2 at address 1 gives "$0132000003E8".
                            cmd = String.Format("${0:X2}3{1:X1}{2:X8}", io.netAddress, chIndex, max);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}C{2:X1}3{3:X8}", io.netAddress, io.slotLocate, chIndex, max);
                        }

                        p.cmd = cmd;
                        // Stored as CHn_MAX_COUNTER under the same store conditions as the preset
                        // setter; the lead code here is "24", the hex of '$'.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("3{0:X1}{1:X8}", chIndex, max);  // the standalone body, also for a slot module
                            cmdName = String.Format("CH{0}_MAX_COUNTER", chIndex);
                            // offLinekeep below 0 after SetCmd gives 15; online, the live result
                            // below replaces it.
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            // The setter accepts only a '!' reply; offline this tests the text
                            // SetCmd returned.
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x10; // 立即指

                    ushort tempval = 0;
                    byte onebyte1 = 0, onebyte2 = 0, onebyte3 = 0, onebyte4 = 0;// 存放發送命令字串的臨時byte 
                    // Split as in SetPresetCounterValue_CF, low word first: max 1000 = 0x000003E8
                    // gives bytes 03 E8 00 00.
                    tempval = (ushort)(max % 65536);
                    onebyte1 = (byte)(tempval / 256 & 0xFF);
                    onebyte2 = (byte)(tempval % 256 & 0xFF);
                    tempval = (ushort)(max / 65536);
                    onebyte3 = (byte)(tempval / 256 & 0xFF);
                    onebyte4 = (byte)(tempval % 256 & 0xFF);
                    // Function 0x10 writes the register pair at 0x40+chIndex*2; channel 2 gives
                    // start address 00 44.
                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, cmdtemp, 0x40 + (chIndex * 2), onebyte1, onebyte2, onebyte3, onebyte4);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得計數最大數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="max">計數最大數值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetMaxCounter_CF(CIO io, ref CmdDebug p, short chIndex, ref uint max)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // The query is the setter's command without its value, "$AA3n", or "$AASsCn3"
                    // in a slot.
                    cmd = String.Format("${0:X2}3{1:X1}", io.netAddress, chIndex);
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}C{2:X1}3", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Format("CH{0}_MAX_COUNTER", chIndex);
                    // Entry CHn_MAX_COUNTER; offset 4 below skips "243" and the channel digit of
                    // the form written further down.
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        // The lead character and the rebuilt reply follow the same scheme as
                        // GetPresetCounterValue_CF.
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        String tempValue = tempData.Substring(4, 8);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    // Online, this replaces the stored lookup's resp and cmdErr.
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Eight hex digits after "!AA" give the whole 32-bit max.
                        max = Convert.ToUInt32(resp.Substring(3, 8), 16);
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("CH{0}_MAX_COUNTER", chIndex);
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            // Entry form: "24" for the '$' lead, command digit 3, the channel in
                            // decimal, the reply value, "21F".
                            tempData = "243" + chIndex.ToString() + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x03;  // 讀取Holding Register

                // Reads the two registers SetMaxCounter_CF writes, at 0x40+chIndex*2.
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, 0x40 + (chIndex * 2));
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                // Decoded low word first as in the other two-register reads; rsp[3..6] = 03 E8 00
                // 00 gives 1000.
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    max = (uint)(rsp[3] * 256 + rsp[4] + (rsp[5] * 16777216) + (rsp[6] * 65536));
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }
        #endregion

        #region 頻率/計數器值測相關函數

        /// <summary>
        /// 設定I-87k的模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (1: Frequency; 0: Counter)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetModuleMode_CF(CIO io, ref CmdDebug p, short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The mode digit follows 'A' after a '~' lead: mode 1 at address 1
                            // gives "~01A1", and in slot 2 "~01S2A1". No channel is sent.
                            cmd = String.Format("~{0:X2}A{1:X1}", io.netAddress, mode);
                        }
                        else
                        {
                            cmd = String.Format("~{0:X2}S{1:X1}A{2:X1}", io.netAddress, io.slotLocate, mode);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("A{0:X1}", mode);  // the standalone body, also for a slot module
                            // The body "Am" is stored as CF_ALARM_MODE, the entry GetModuleMode_CF
                            // reads back and GetOutputAlarmState_CF uses to pick the form of its
                            // refreshed alarm entries. The lead code is "7E", the hex of '~'.
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "CF_ALARM_MODE", tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live reply replaces both the store result and SetCmd's
                            // text.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 寫入單一Coils

                    // Function 0x05 sets coil 0x8B: mode 0 writes 00 00 (off) and any other mode
                    // FF 00 (on), the two values a single-coil write allows.
                    if (mode == 0)
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8B 00 00", io.netAddress, cmdtemp);
                    else
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8B FF 00", io.netAddress, cmdtemp);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得I_87K的目前模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (1: Frequency; 0: Counter)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetModuleMode_CF(CIO io, ref CmdDebug p, ref short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // Query "~AAA", or "~AASsA" in a slot.
                    cmd = String.Format("~{0:X2}A", io.netAddress);
                }
                else
                {
                    cmd = String.Format("~{0:X2}S{1:X1}A", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    String cmdName = "CF_ALARM_MODE";
                    // The CF_ALARM_MODE entry holds the single mode digit at offset 3, right after
                    // "7EA".
                    tempData = OffLineIO.GetCmd(io.slotLocate, cmdName, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        String tempValue = tempData.Substring(3, 1);
                        // Rebuilt as lead, address and that one digit, the shape of a live "!AAm"
                        // reply.
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }

                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // One hex digit after "!AA".
                        mode = Convert.ToInt16(resp.Substring(3, 1), 16);
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            String cmdName = "CF_ALARM_MODE";
                            tempData = OffLineIO.GetCmd(io.slotLocate, cmdName, ref offLinekeep);
                            String tempValue = resp.Substring(3);

                            // New entry "7EA", the reply after the address, "21F"; this keeps the
                            // mode digit at offset 3 for both this method and
                            // GetOutputAlarmState_CF.
                            tempData = "7EA" + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, cmdName, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取Coil Status

                // Function 0x01 reads the one coil at 0x8B that SetModuleMode_CF writes; bit 0 of
                // rsp[3] is that coil, so mode comes back 0 or 1.
                p.cmd = String.Format("{0:X2} {1:X2} 00 8B 00 01", io.netAddress, cmdtemp);
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    mode = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 清除警告鎖存
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <returns>命令執行的結果</returns>
        public static short ClearAlarmLatch_CF(CIO io, ref CmdDebug p)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // A command with no value: "@AACA", or "@AASsCA" in a slot.
                            cmd = String.Format("@{0:X2}CA", io.netAddress);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}CA", io.netAddress, io.slotLocate);
                        }

                        p.cmd = cmd;
                        // Offline nothing is sent and nothing is stored; the call returns 0, and
                        // p.rec and p.responseTime stay as they were, since resp is set but never
                        // copied into p.
                        if (io.isOffline)
                        {
                            cmdErr = (short)0;
                            resp = "!01";
                        }
                        else
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);

                            // Only the online path copies the reply into p and checks its '!'
                            // lead.
                            if (cmdErr == (short)0)
                            {
                                p.responseTime = respTime;
                                p.rec = resp;
                                if (resp[0] != '!') { cmdErr = (short)12; }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 寫入單一Coil

                    // Function 0x05 sets coil 0x8C on (FF 00); this method never writes it off.
                    p.cmd = String.Format("{0:X2} {1:X2} 00 8C FF 00", io.netAddress, cmdtemp);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 清除通道X的Counter(Clear Ch X Counter)
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <returns>命令執行的結果</returns>
        public static short ClearCounter_CF(CIO io, ref CmdDebug p, short chIndex)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Command digit 6 with the channel: channel 4 at address 1 gives
                            // "$0164", and in slot 2 "$01S2C46".
                            cmd = String.Format("${0:X2}6{1:X1}", io.netAddress, chIndex);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate, chIndex);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("6{0:X1}", chIndex);  // the standalone body, also for a slot module
                            // The entry is per channel, CHn_RESET_COUNTER; no getter in this class
                            // reads it back.
                            String cmdName = String.Format("CH{0}_RESET_COUNTER", chIndex);
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 寫入單一Coil

                    // The coil address depends on the ID. An ID containing "7088" uses
                    // 0x40+chIndex, the exact ID "7084" uses 0x0200+chIndex (its high byte is 02),
                    // and any other ID 0x84+chIndex. For channel 2 these give 00 42, 02 02 and 00
                    // 86.
                    if (io.module.ID.IndexOf("7088") >= 0)
                        p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, cmdtemp, 0x40 + (byte)chIndex);
                    else if (io.module.ID == "7084")
                        p.cmd = String.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, cmdtemp, (byte)chIndex);
                    else
                        p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, cmdtemp, 0x84 + (byte)chIndex);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        ///  設定溢位警告值 (Set Ch X Alarm Hi Limit Value)
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="limit">警告值</param>
        /// <returns>命令執行的結果</returns>
        public static short SetAlarmHiLimit_CF(CIO io, ref CmdDebug p, short chIndex, uint limit)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Channel 0 uses the "PA" command and every other channel "SA", so
                            // every channel above 0 sends the same command as channel 1. Limit
                            // 4096 on channel 0 at address 1 gives "@01PA00001000".
                            if (chIndex == 0)
                            {
                                cmd = String.Format("@{0:X2}PA{1:X8}", io.netAddress, limit);
                            }
                            else
                            {
                                cmd = String.Format("@{0:X2}SA{1:X8}", io.netAddress, limit);
                            }
                        }
                        else
                        {
                            if (chIndex == 0)
                            {
                                cmd = String.Format("@{0:X2}S{1:X1}PA{2:X8}", io.netAddress, io.slotLocate, limit);
                            }
                            else
                            {
                                cmd = String.Format("@{0:X2}S{1:X1}SA{2:X8}", io.netAddress, io.slotLocate, limit);
                            }
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = cmd.Substring(io.module.moduleType == -1 ? 3 : 5);  // the standalone body, also for a slot module
                            // The entry name uses chIndex as given, while the command only tells 0
                            // apart from the rest; the getter rebuilds the "40PA" or "40SA" head
                            // on the same rule.
                            String cmdName = String.Format("CH{0}_CF_ALARM_VALUE", chIndex);
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x10;  // 立即指令

                    ushort tempval = 0;
                    byte onebyte1 = 0, onebyte2 = 0, onebyte3 = 0, onebyte4 = 0;// 存放發送命令字串的臨時byte 
                    // Low word first, as the getter reads it: limit 0x00012345 gives bytes 23 45
                    // 00 01.
                    tempval = (ushort)(limit % 65536);
                    onebyte1 = (byte)(tempval / 256 & 0xFF);
                    onebyte2 = (byte)(tempval % 256 & 0xFF);
                    tempval = (ushort)(limit / 65536);
                    onebyte3 = (byte)(tempval / 256 & 0xFF);
                    onebyte4 = (byte)(tempval % 256 & 0xFF);
                    // Function 0x10 writes two registers from 0x80+chIndex*2; over Modbus each
                    // channel has its own pair, channel 3 starting at 0x86.
                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, cmdtemp, 0x80 + (chIndex * 2), onebyte1, onebyte2, onebyte3, onebyte4);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得計數器異常警告值 (Get Ch X Alarm Hi limit Value)
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="limit">計數器異常警告值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetAlarmHiLimit_CF(CIO io, ref CmdDebug p, short chIndex, ref uint limit)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // Channel 0 reads with "RP" and any other channel with "RA"; the slot forms
                    // add "Ss" after the address.
                    if (chIndex == 0)
                    {
                        cmd = String.Format("@{0:X2}RP", io.netAddress);
                    }
                    else
                    {
                        cmd = String.Format("@{0:X2}RA", io.netAddress);
                    }
                }
                else
                {
                    if (chIndex == 0)
                    {
                        cmd = String.Format("@{0:X2}S{1:X1}RP", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        cmd = String.Format("@{0:X2}S{1:X1}RA", io.netAddress, io.slotLocate);
                    }
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Format("CH{0}_CF_ALARM_VALUE", chIndex);
                    // Offset 4 below skips the four characters "40PA" or "40SA", leaving the eight
                    // limit digits.
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        String tempValue = tempData.Substring(4, 8);
                        // Rebuilt in the shape of a live reply: lead, address, eight hex digits.
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Eight hex digits after "!AA" give the 32-bit limit.
                        limit = Convert.ToUInt32(resp.Substring(3, 8), 16);
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("CH{0}_CF_ALARM_VALUE", chIndex);
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            // The entry head depends only on channel 0 versus the rest, as in the
                            // setter.
                            if (chIndex == 0)
                                tempData = "40PA" + tempValue + "21F";
                            else
                                tempData = "40SA" + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x03;  // 讀取Holding Register

                // Reads the pair SetAlarmHiLimit_CF writes. The (byte) cast keeps the address in
                // one byte, so 0x80+chIndex*2 fits for channels 0 to 63.
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, (byte)(0x80 + (chIndex * 2)));
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                // Decoded low word first, as in the other two-register reads.
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    limit = (uint)(rsp[3] * 256 + rsp[4] + (rsp[5] * 16777216) + (rsp[6] * 65536));
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        ///  設定DO輸出數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="DOut">DO輸出數值</param>
        /// <returns>命令執行的結果</returns>
        public static short SetDOOutput_CF(CIO io, ref CmdDebug p, short DOut)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // DOut goes out as hex, two digits for values up to 0xFF; 5 at address
                            // 1 gives "@01DO05".
                            cmd = String.Format("@{0:X2}DO{1:X2}", io.netAddress, DOut); 
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}DO{2:X2}", io.netAddress, io.slotLocate, DOut);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("DO{0:X2}", DOut);  // the standalone body, also for a slot module
                            // Stored as CF_DO_OUTPUT; GetOutputAlarmState_CF reads its two digits
                            // at offset 4 to build an offline reply.
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "CF_DO_OUTPUT", tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    // Function 0x0F writes doCh coils from address 0 with a byte count of 1, so
                    // only the low byte of DOut is sent and one data byte carries at most eight
                    // coils. DOut 5 with doCh 2 at address 1 gives "01 0F 00 00 00 02 01 05".
                    p.cmd = String.Format("{0:X2} {1:X2} 00 00 00 {2:X2} 01 {3:X2}", io.netAddress, cmdtemp, io.module.doCh, (byte)(DOut & 0x00FF));
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定警告方式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">警告方式 (0: SoftWare, 1: HardWare, 2: Hardware and Software)</param>
        /// <param name="status">警告狀態</param>
        /// <returns>命令執行的結果</returns>
        public static short SetAlarmStatus_CF(CIO io, ref CmdDebug p, byte mode, byte status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty, cmd2 = String.Empty;
                        String resp = String.Empty, resp2 = String.Empty;
                        // Offline, a slot module takes this branch too: it stores the same
                        // entries and sends nothing. The slot branch below sends without storing.
                        if (io.module.moduleType == -1 || io.isOffline)
                        {
                            int offLinekeep;
                            String tempCmd;
                            // Mode 0 sets the two channels separately: bit 0 of status enables
                            // channel 0 (EA0 instead of DA0) and bit 1 enables channel 1 (EA1
                            // instead of DA1). Status 2 thus sends "@01DA0" then "@01EA1". A
                            // status above 3 matches no case and leaves both commands empty.
                            if (mode == 0)
                            {
                                switch (status)
                                {
                                    case 0:
                                        cmd = String.Format("@{0:X2}DA0", io.netAddress);
                                        cmd2 = String.Format("@{0:X2}DA1", io.netAddress);
                                        break;
                                    case 1:
                                        cmd = String.Format("@{0:X2}EA0", io.netAddress);
                                        cmd2 = String.Format("@{0:X2}DA1", io.netAddress);
                                        break;
                                    case 2:
                                        cmd = String.Format("@{0:X2}DA0", io.netAddress);
                                        cmd2 = String.Format("@{0:X2}EA1", io.netAddress);
                                        break;
                                    case 3:
                                        cmd = String.Format("@{0:X2}EA0", io.netAddress);
                                        cmd2 = String.Format("@{0:X2}EA1", io.netAddress);
                                        break;
                                }
                                p.cmd = cmd;
                                // The first command's body, for example "DA0", is stored as
                                // CH0_CF_ALARM_STATUS.
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    offLinekeep = -1;
                                    tempCmd = cmd.Substring(3);
                                    resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "CH0_CF_ALARM_STATUS", tempCmd);
                                    if (offLinekeep < 0)
                                        cmdErr = (short)15;
                                    else
                                        cmdErr = (short)0;
                                }
                                if (!io.isOffline)
                                {
                                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                                }
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp;
                                    if (resp[0] != '!') { cmdErr = (short)12; }
                                }
                                // The first result is set aside before cmdErr is reused for the
                                // second command.
                                short cmdErr0 = cmdErr;
                                // A 10 ms pause separates the two commands.
                                System.Threading.Thread.Sleep(10);

                                p.cmd = cmd2;
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    offLinekeep = -1;
                                    tempCmd = cmd2.Substring(3);
                                    // The second body is stored as CH1_CF_ALARM_STATUS; its lead
                                    // code comes from cmd, which starts with the same '@' as cmd2.
                                    resp2 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "CH1_CF_ALARM_STATUS", tempCmd);
                                    if (offLinekeep < 0)
                                        cmdErr = (short)15;
                                    else
                                        cmdErr = (short)0;
                                }
                                if (!io.isOffline)
                                {
                                    // cmd2's reply goes to resp2, so after this p.rec holds the
                                    // second reply and p.responseTime the second time.
                                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd2, ref resp2, ref respTime);
                                }
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp2;
                                    if (resp2[0] != '!') { cmdErr = (short)12; }
                                }
                                // A failure of the first command is kept: the second's result does not hide it.
                                if (cmdErr0 != (short)0) cmdErr = cmdErr0;
                            }
                            else
                            {
                                // Other modes send one command: status 0 disables with "DA", the
                                // byte 'M' sends "EAM", and any other value "EAL".
                                if (status == 0)
                                {
                                    cmd = String.Format("@{0:X2}DA", io.netAddress);
                                }
                                else if (status == (byte)'M')
                                {
                                    cmd = String.Format("@{0:X2}EAM", io.netAddress);
                                }
                                else
                                {
                                    cmd = String.Format("@{0:X2}EAL", io.netAddress);
                                }
                                p.cmd = cmd;
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    offLinekeep = -1;
                                    tempCmd = cmd.Substring(3);
                                    // Stored as CH0_CF_ALARM_STATUS only; the CH1 entry keeps
                                    // whatever it held.
                                    resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "CH0_CF_ALARM_STATUS", tempCmd);
                                    if (offLinekeep < 0)
                                        cmdErr = (short)15;
                                    else
                                        cmdErr = (short)0;
                                }
                                if (!io.isOffline)
                                {
                                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                                }
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp;
                                    if (resp[0] != '!') { cmdErr = (short)12; }
                                }
                            }
                        }
                        else
                        {
                            // A slot module that is online comes here: the same command pairs with
                            // "Ss" after the address, sent without any store step.
                            if (mode == 0)
                            {
                                switch (status)
                                {
                                    case 0:
                                        cmd = String.Format("@{0:X2}S{1:X1}DA0", io.netAddress, io.slotLocate);
                                        cmd2 = String.Format("@{0:X2}S{1:X1}DA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 1:
                                        cmd = String.Format("@{0:X2}S{1:X1}EA0", io.netAddress, io.slotLocate);
                                        cmd2 = String.Format("@{0:X2}S{1:X1}DA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 2:
                                        cmd = String.Format("@{0:X2}S{1:X1}DA0", io.netAddress, io.slotLocate);
                                        cmd2 = String.Format("@{0:X2}S{1:X1}EA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 3:
                                        cmd = String.Format("@{0:X2}S{1:X1}EA0", io.netAddress, io.slotLocate);
                                        cmd2 = String.Format("@{0:X2}S{1:X1}EA1", io.netAddress, io.slotLocate);
                                        break;
                                }
                                p.cmd = cmd;
                                // Sent at once with no store step; the slot form of the command
                                // goes straight to the transport.
                                cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp;
                                    if (resp[0] != '!') { cmdErr = (short)12; }
                                }
                                short cmdErr0 = cmdErr;
                                // Same 10 ms pause as the standalone branch; a failure of the
                                // first command again replaces the second result below.
                                System.Threading.Thread.Sleep(10);
                                p.cmd = cmd2;
                                cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd2, ref resp2, ref respTime);
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp2;
                                    if (resp2[0] != '!') { cmdErr = (short)12; }
                                }
                                if (cmdErr0 != (short)0) cmdErr = cmdErr0;
                            }
                            else
                            {
                                // Single-command modes in the slot form, with status mapped as in
                                // the standalone branch.
                                if (status == 0)
                                {
                                    cmd = String.Format("@{0:X2}S{1:X1}DA", io.netAddress, io.slotLocate);
                                }
                                else if (status == (byte)'M')
                                {
                                    cmd = String.Format("@{0:X2}S{1:X1}EAM", io.netAddress, io.slotLocate);
                                }
                                else
                                {
                                    cmd = String.Format("@{0:X2}S{1:X1}EAL", io.netAddress, io.slotLocate);
                                }
                                p.cmd = cmd;
                                cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                                if (cmdErr == (short)0)
                                {
                                    p.responseTime = respTime;
                                    p.rec = resp;
                                    if (resp[0] != '!') { cmdErr = (short)12; }
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    // Function 0x0F writes the two alarm coils at 0x88 (byte count 1). In mode 0,
                    // status is the data byte.
                    if (mode == 0)
                        p.cmd = String.Format("{0:X2} {1:X2} 00 88 00 02 01 {2:X2}", io.netAddress, cmdtemp, status);
                    else
                    {
                        // Other modes write 00 (off), 01 ('M') or 03 ('L'). A status other than
                        // 0, 'M' or 'L' leaves p.cmd as it was.
                        if (status == 0)
                            p.cmd = String.Format("{0:X2} {1:X2} 00 88 00 02 01 00", io.netAddress, cmdtemp);
                        else if (status == (byte)'M')
                            p.cmd = String.Format("{0:X2} {1:X2} 00 88 00 02 01 01", io.netAddress, cmdtemp);
                        else if (status == (byte)'L')
                            p.cmd = String.Format("{0:X2} {1:X2} 00 88 00 02 01 03", io.netAddress, cmdtemp);
                    }
                    // For mode 0, status 3 at address 1 gives "01 0F 00 88 00 02 01 03", enabling
                    // both coils; status 'M' in another mode gives "... 01 01".
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得計數器警告狀態 (Get Ch # Alarm Status)
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">警告方式 (0: SoftWare, 1: HardWare, 2: Hardware and Software)</param>
        /// <param name="status">計數器警告狀態</param>
        /// <param name="DOBitArr">DO輸出bit陣列</param>
        /// <returns>命令執行的結果</returns>
        public static short GetOutputAlarmState_CF(CIO io, ref CmdDebug p, short mode, ref short status, byte[] DOBitArr)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            p.cmdType = -1;
            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // Query "@AADI"; the reply holds one status digit and two DO digits after
                    // "!AA".
                    cmd = String.Format("@{0:X2}DI", io.netAddress);
                }
                else
                {
                    cmd = String.Format("@{0:X2}S{1:X1}DI", io.netAddress, io.slotLocate);
                }
                p.cmd = cmd;
                String output = String.Empty;
                int offLinekeep;
                // For a slot module, or offline, a reply is built from the CF_DO_OUTPUT entry: the
                // two DO digits at offset 4, after "40DO", with "0" in front for the status digit,
                // so the offline status is always 0.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    String cmdName = "CF_DO_OUTPUT";
                    String tempData = OffLineIO.GetCmd(io.slotLocate, cmdName, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        output = tempData.Substring(4, 2);
                        String tempValue = "0" + output;
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    // Online, the live reply replaces the one built from the store.
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Reply "!01305" gives status 3 and, on the next line, DO 0x05.
                        status = Convert.ToInt16(resp.Substring(3, 1), 16);
                        short DO_Out = Convert.ToInt16(resp.Substring(4, 2), 16);
                        // toBinary fills doCh entries of DOBitArr from DO_Out.
                        Protocol.toBinary((uint)DO_Out, io.module.doCh, DOBitArr);
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            String tempData = string.Empty;
                            String tempCmd = string.Empty;
                            String temp = string.Empty;
                            offLinekeep = -1;
                            // The stored CF_ALARM_MODE entry decides the form of the refreshed
                            // alarm entries; index 3 holds its mode digit, the same offset
                            // GetModuleMode_CF reads.
                            tempCmd = OffLineIO.GetCmd(io.slotLocate, "CF_ALARM_MODE", ref offLinekeep);
                            // With no stored alarm mode the entry form is unknown: nothing is
                            // refreshed and the live read stands.
                            if (tempCmd == String.Empty) return (short)0;
                            if (tempCmd.Substring(3, 1) == "0")  // Software Mode
                            {
                                // Software mode rewrites both channel entries in the form that
                                // SetAlarmStatus_CF's mode 0 stores: bit 0 of status enables
                                // channel 0 and bit 1 channel 1, so status 2 writes "40DA021F" and
                                // "40EA121F".
                                switch (status)
                                {
                                    case 0:
                                        // Each GetCmd call supplies offLinekeep for the UpdateCmd
                                        // after it; its returned text is replaced at once.
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA021F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA121F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                    case 1:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EA021F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA121F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                    case 2:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA021F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EA121F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                    case 3:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EA021F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EA121F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                }
                            }
                            else  // Hardware Mode
                            {
                                // Hardware mode writes the same entry to both channels: status 0
                                // gives "DA", 1 gives "EAM" and 2 gives "EAL", the single-command
                                // forms SetAlarmStatus_CF sends. Other status values write
                                // nothing.
                                switch (status)
                                {
                                    case 0:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40DA21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                    case 1:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EAM21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EAM21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                    case 2:
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EAL21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH0_CF_ALARM_STATUS", tempData);
                                        tempData = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref offLinekeep);
                                        tempData = "40EAL21F";
                                        temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, "CH1_CF_ALARM_STATUS", tempData);
                                        break;
                                }
                            }

                            // Whatever this step sets, cmdErr is set to 0 below, so after a '!'
                            // reply the method returns 0 whatever the refresh found.
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                output = tempData.Substring(4, 2);
                                String tempValue = "0" + output;
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取Coil Status
                // Function 0x01 reads two coils from address 0, the DO coils, whatever doCh is;
                // rsp[3] carries them as bits.
                p.cmd = String.Format("{0:X2} {1:X2} 00 00 00 02", io.netAddress, cmdtemp);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    Protocol.toBinary(rsp[3], io.module.doCh, DOBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }

                short cmdErr0 = cmdErr;
                // A 10 ms pause separates the DO read from the alarm read.
                System.Threading.Thread.Sleep(10);

                cmdtemp = 0x01;  // 讀取Coil Status
                // The second read gets the two alarm coils at 0x88. A failure of the first read is
                // kept below.
                p.cmd = String.Format("{0:X2} {1:X2} 00 88 00 02", io.netAddress, cmdtemp);
                byte[] cmd2 = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp2 = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd2.Length, cmd2, ref rlen, rsp2, ref respTime);
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    if (mode == 1)
                    {
                        // In mode 1 the coil byte maps back to the values SetAlarmStatus_CF writes
                        // over Modbus: 01 ('M') gives 1, 03 ('L') gives 2, anything else 0. Every
                        // other mode returns the raw byte, bit 0 for channel 0 and bit 1 for
                        // channel 1.
                        if (rsp2[3] == 1)
                            status = 1;
                        else if (rsp2[3] == 3)
                            status = 2;
                        else
                            status = 0;
                    }
                    else
                    {
                        status = rsp2[3];
                    }
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp2, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp2, rlen);
                }
                if (cmdErr0 != (short)0) cmdErr = cmdErr0;
            }
            return cmdErr;
        }
        #endregion

        #region 頻率/計數器訊號設定 相關函數
        /// <summary>
        /// 設定計數器狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="status">計數器狀態 (0: Up; 非0: Down)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetCounterStatus_CF(CIO io, ref CmdDebug p, short chIndex, short status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;
            String cmdName;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // An 8-channel standalone module sends no channel digit and the status
                            // as two hex digits, so status 0x0F at address 1 gives "$0150F". Other
                            // standalone modules send "$AA5", the channel and one status digit,
                            // and a slot module "$AASsCn5" and one digit.
                            if (io.module.cfCh == 8)
                            {
                                cmd = String.Format("${0:X2}5{1:X2}", io.netAddress, status);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}5{1:X1}{2:X1}", io.netAddress, chIndex, status);
                            }
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}C{2:X1}5{3:X1}", io.netAddress, io.slotLocate, chIndex, status);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = io.module.moduleType == -1 ? cmd.Substring(3) : String.Format("5{0:X1}{1:X1}", chIndex, status);  // the standalone body, also for a slot module
                            // chIndex -1 names the entry ENABLE_COUNTSTATUS and any other channel
                            // CHn_COUNT_STATUS. GetCounterStatus_CF reads two digits from the
                            // first and one from the second, so -1 belongs with the two-digit
                            // 8-channel body.
                            cmdName = String.Empty;
                            if (chIndex == -1)
                                cmdName = "ENABLE_COUNTSTATUS";
                            else
                                cmdName = String.Format("CH{0}_COUNT_STATUS", chIndex);
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 暫存器寫入

                    // The exact ID "7084" writes the status to holding register 0x1E9 with
                    // function 0x06, high byte first; status 0x0F at address 1 gives "01 06 01 E9
                    // 00 0F". Other modules set coil 0x86+chIndex off for status 0 and on
                    // otherwise.
                    if (io.module.ID == "7084")
                    {
                        cmdtemp = 0x06;  // 暫存器寫入

                        ushort tempval = 0x1E9;
                        p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)(status / 256) & 0xFF, (byte)(status % 256) & 0xFF);
                    }
                    else
                    {
                        if (status == 0)
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 00", io.netAddress, cmdtemp, (byte)(0x86 + chIndex));
                        else
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, cmdtemp, (byte)(0x86 + chIndex));
                    }
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得計數器狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="status">計數器狀態 (0: Up; 非0: Down)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetCounterStatus_CF(CIO io, ref CmdDebug p, short chIndex, ref short status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // An 8-channel standalone module is queried with "$AA6" and no channel; other
                    // standalone modules use "$AA5n" and slots "$AASsCn5".
                    if (io.module.cfCh == 8)
                    {
                        cmd = String.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}5{1:X1}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}C{2:X1}5", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Empty;
                    if (chIndex == -1)
                        tempCmd = "ENABLE_COUNTSTATUS";
                    else
                        tempCmd = String.Format("CH{0}_COUNT_STATUS", chIndex);
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        String tempValue = String.Empty;
                        // The offsets match the forms written below: ENABLE_COUNTSTATUS stores
                        // "245" and two digits, so they start at 3; a channel entry stores "245",
                        // the channel, then one digit at 4.
                        if (chIndex == -1)
                            tempValue = tempData.Substring(3, 2);
                        else
                            tempValue = tempData.Substring(4, 1);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // The width of the reply value follows cfCh, two hex digits for 8 channels
                        // and one otherwise, independent of chIndex.
                        if (io.module.cfCh == 8)
                            status = Convert.ToInt16(resp.Substring(3, 2), 16);
                        else
                            status = Convert.ToInt16(resp.Substring(3, 1), 16);
                        // This refresh runs for every slot module, remote8K included; chIndex -1
                        // writes the two-digit ENABLE_COUNTSTATUS form and any other channel the
                        // per-channel form.
                        if (io.slotLocate >= 0)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            String tempValue = resp.Substring(3);
                            tempData = string.Empty;
                            if (chIndex == -1)
                            {
                                tempCmd = "ENABLE_COUNTSTATUS";
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "245" + tempValue + "21F";
                            }
                            else
                            {
                                tempCmd = String.Format("CH{0}_COUNT_STATUS", chIndex);
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "245" + chIndex.ToString() + tempValue + "21F";
                            }
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }
                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取bit狀態

                // The exact ID "7084" reads one holding register at 0x1E9 with function 0x03;
                // other modules read the one coil at 0x86+chIndex.
                if (io.module.ID == "7084")
                {
                    cmdtemp = 0x03;  // 讀取暫存器

                    ushort tempval = 0x1E9;
                    ushort tempAmount = 0x0001;
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                }
                else
                {
                    cmdtemp = 0x01;  // 讀取bit狀態

                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, cmdtemp, (byte)(0x86 + chIndex)); ;
                }
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // Decoding follows the function code chosen: a register gives a 16-bit value,
                    // high byte first, so 00 0F gives 15; a coil read gives the packed coil byte.
                    if (cmdtemp == 0x03)
                        status = (short)(rsp[3] * 256 + rsp[4]);
                    else
                        status = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定輸入訊號絕緣模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="isolate">輸入訊號絕緣模式(0: 1000V Bass; 1:2500V RMS; 2:3750V RMS; 3:Non-Isolate Digital Filter)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetInputSignalMode_CF(CIO io, ref CmdDebug p, short chIndex, short isolate)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;
            String cmdName;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The isolation digit follows 'B': 2 at address 1 gives "$01B2"; the
                            // slot form doubles the letter, "$01S3BB2". chIndex is not sent.
                            cmd = String.Format("${0:X2}B{1:X1}", io.netAddress, isolate);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}BB{2:X1}", io.netAddress, io.slotLocate, isolate);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("B{0:X1}", isolate);  // the standalone body, also for a slot module
                            // Stored as INPUT_MODE with body "Bx" whichever form was sent.
                            cmdName = "INPUT_MODE";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    // Function 0x0F writes two coils at 0x80 from one data byte, mapping isolate 0
                    // to 00, 1 to 03, 2 to 02 and 3 to 01; GetInputSignalMode_CF inverts this. An
                    // isolate outside 0 to 3 matches no case, so p.cmd keeps its earlier text.
                    switch (isolate)
                    {
                        case 0:
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 00", io.netAddress, cmdtemp, (byte)0x80);
                            break;
                        case 1:
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 03", io.netAddress, cmdtemp, (byte)0x80);
                            break;
                        case 2:
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 02", io.netAddress, cmdtemp, (byte)0x80);
                            break;
                        case 3:
                            p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 01", io.netAddress, cmdtemp, (byte)0x80);
                            break;
                    }
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得輸入訊號絕緣模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="signal">輸入訊號絕緣模式(0: 1000V Bass; 1:2500V RMS; 2:3750V RMS; 3:Non-Isolate Digital Filter)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetInputSignalMode_CF(CIO io, ref CmdDebug p, short chIndex, ref short signal)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            // One entry name, INPUT_MODE, is shared with SetInputSignalMode_CF.
            String cmdName = "INPUT_MODE";

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    cmd = String.Format("${0:X2}B", io.netAddress);
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}BB", io.netAddress, io.slotLocate);
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempData = OffLineIO.GetCmd(io.slotLocate, cmdName, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        // Offset 3 is the digit right after "24B".
                        String tempValue = tempData.Substring(3, 1);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // One hex digit after "!AA".
                        signal = Convert.ToInt16(resp.Substring(3, 1), 16);
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempData = OffLineIO.GetCmd(io.slotLocate, cmdName, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            // Entry form: "24B", the reply after the address, "21F".
                            tempData = "24B" + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, cmdName, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x02;  // 讀取Input Status

                // Function 0x02 reads two discrete inputs from 0x80, the address where the setter
                // writes coils.
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, cmdtemp, (byte)0x80);
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // The input byte maps back to the setter's isolate values: 00 gives 0, 01
                    // gives 3, 02 gives 2, 03 gives 1.
                    switch (rsp[3])
                    {
                        case 0:
                            signal = 0;
                            break;
                        case 1:
                            signal = 3;
                            break;
                        case 2:
                            signal = 2;
                            break;
                        case 3:
                            signal = 1;
                            break;
                        default:
                            cmdErr = 13;
                            break;
                    }

                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定輸入訊號Hi/Lo電壓的警覺值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="hilo">指定設定 (0x0L: Lo電壓; 0x0H: Hi電壓)</param>
        /// <param name="trigger">設定的警覺值(單位：Volt; 範圍: 0.0V ~ 5.0V; Resolution:0.1 Volt)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetTriggerLevelVolt_CF(CIO io, ref CmdDebug p, byte hilo, float trigger)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;

            // The level is scaled to tenths of a volt before the range checks.
            float temp = trigger * 10;
            // Above 5.0 V the scaled value exceeds 50 and 20 is returned; a negative level returns
            // 19. Both return before p is touched, and 5.0 itself passes.
            if (temp > 50)
            {
                return 20;
            }
            else if (trigger <0)
            {
                return 19;
            }
            // The cast truncates toward zero: 2.57 becomes 25.7 and then 25, that is 2.5 V.
            short volt = (short)temp;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // hilo 0 selects the low level ('L') and any other value the high
                            // level ('H'). The value is two decimal digits: 2.5 V on the low level
                            // at address 1 gives "$011L25".
                            if (hilo == 0)
                            {
                                cmd = String.Format("${0:X2}1L{1:D2}", io.netAddress, volt);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}1H{1:D2}", io.netAddress, volt);
                            }
                        }
                        else
                        {
                            if (hilo == 0)
                            {
                                cmd = String.Format("${0:X2}S{1:X1}1L{2:D2}", io.netAddress, io.slotLocate, volt);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}S{1:X1}1H{2:D2}", io.netAddress, io.slotLocate, volt);
                            }
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = cmd.Substring(io.module.moduleType == -1 ? 3 : 5);  // the standalone body, also for a slot module
                            // LOW_TRIGGER_LEVEL and HIGH_TRIGGER_LEVEL keep the body, for example
                            // "1L25".
                            if (hilo == 0)
                                resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "LOW_TRIGGER_LEVEL", tempCmd);
                            else
                                resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "HIGH_TRIGGER_LEVEL", tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x06;  // 單一寫入

                    // Function 0x06 writes one register at 0xA2+hilo, so hilo 0 and 1 reach 0xA2
                    // and 0xA3. Volt 25 on the low level at address 1 gives "01 06 00 A2 00 19".
                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, cmdtemp, (byte)(0xA2 + hilo), (byte)((uint)volt / 256) & 0xFF, (byte)((uint)volt % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得輸入訊號Hi/Lo電壓的警覺值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="hilo">指定設定 (0x0L: Lo電壓; 0x0H: Hi電壓)</param>
        /// <param name="trigger">輸入訊號Hi/Lo電壓的警覺值(單位：Volt; 範圍: 0.0V ~ 5.0V; Resolution:0.1 Volt)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetTriggerLevelVolt_CF(CIO io, ref CmdDebug p, byte hilo, ref float trigger)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // Query "$AA1L" for hilo 0 and "$AA1H" for any other value; the slot forms add
                    // "Ss".
                    if (hilo == 0)
                    {
                        cmd = String.Format("${0:X2}1L", io.netAddress);
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}1H", io.netAddress);
                    }
                }
                else
                {
                    if (hilo == 0)
                    {
                        cmd = String.Format("${0:X2}S{1:X1}1L", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}S{1:X1}1H", io.netAddress, io.slotLocate);
                    }
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Empty;
                    if (hilo == 0)
                        tempCmd = "LOW_TRIGGER_LEVEL";
                    else
                        tempCmd = "HIGH_TRIGGER_LEVEL";
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        // Offset 4 skips "241L" or "241H", leaving the two digits.
                        String tempValue = tempData.Substring(4, 2);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Two decimal digits after "!AA", divided by 10: "25" gives 2.5f.
                        // Convert.ToSingle uses the current culture, which does not matter for
                        // digits alone.
                        trigger = Convert.ToSingle(resp.Substring(3, 2)) / 10;
                        // This refresh runs for every slot module, remote8K included.
                        if (io.slotLocate >= 0)
                        {
                            offLinekeep = -1;
                            tempData = String.Empty;
                            tempCmd = String.Empty;
                            String tempValue = resp.Substring(3);
                            if (hilo == 0)
                            {
                                tempCmd = "LOW_TRIGGER_LEVEL";
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "241L" + tempValue + "21F";
                                String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                            }
                            else
                            {
                                tempCmd = "HIGH_TRIGGER_LEVEL";
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "241H" + tempValue + "21F";
                                String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                            }
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x03;  // 讀取holding Register

                // Function 0x03 reads the one register at 0xA2+hilo that the setter writes.
                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, cmdtemp, (byte)(0xA2 + hilo)); ;
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // High byte first, then tenths of a volt: 00 19 gives 25 and so 2.5f.
                    ushort tempResult = (ushort)((ushort)(rsp[3] * 256) + rsp[4]);
                    trigger = (float)tempResult / 10;

                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定輸入訊號最小寬度
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="hilo">指定設定 (0x0L: Lo電壓; 0x0H: Hi電壓)</param>
        /// <param name="width">輸入訊號最小寬度(單位：微秒; 範圍: 0.0 ~ 65535us; Resolution:1 us)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetMinSignalWidth_CF(CIO io, ref CmdDebug p, byte hilo, uint width)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            if (hilo == 0)
                            {
                                // The width is five decimal digits after "0L" or "0H": 150 us on
                                // the low level at address 1 gives "$010L00150". Widths above
                                // 99999 give more digits.
                                cmd = String.Format("${0:X2}0L{1:D5}", io.netAddress, width);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}0H{1:D5}", io.netAddress, width);
                            }
                        }
                        else
                        {
                            if (hilo == 0)
                            {
                                cmd = String.Format("${0:X2}S{1:X1}0L{2:D5}", io.netAddress, io.slotLocate, width);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}S{1:X1}0H{2:D5}", io.netAddress, io.slotLocate, width);
                            }
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)    
                        {
                            offLinekeep = -1;
                            tempCmd = cmd.Substring(io.module.moduleType == -1 ? 3 : 5);  // the standalone body, also for a slot module
                            // Stored as LOW_LEVEL_MIN_WIDTH or HIGH_LEVEL_MAX_WIDTH by hilo, the
                            // names GetMinSignalWidth_CF reads.
                            if (hilo == 0)
                                resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "LOW_LEVEL_MIN_WIDTH", tempCmd);
                            else
                                resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), "HIGH_LEVEL_MAX_WIDTH", tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x06;  // 單一寫入

                    // Function 0x06 writes one register at 0xA0+hilo, high byte first; 150 gives
                    // 00 96. Only widths up to 65535 fit the two bytes.
                    p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, cmdtemp, (byte)(0xA0 + hilo), (byte)(width / 256) & 0xFF, (byte)(width % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得輸入訊號最小寬度
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="hilo">指定設定 (0x0L: Lo電壓; 0x0H: Hi電壓)</param>
        /// <param name="width">輸入訊號最小寬度(單位：微秒; 範圍: 0.0 ~ 65535us; Resolution:1 us)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetMinSignalWidth_CF(CIO io, ref CmdDebug p, byte hilo, ref uint width)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    if (hilo == 0)
                    {
                        cmd = String.Format("${0:X2}0L", io.netAddress);
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}0H", io.netAddress);
                    }
                }
                else
                {
                    if (hilo == 0)
                    {
                        cmd = String.Format("${0:X2}S{1:X1}0L", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        cmd = String.Format("${0:X2}S{1:X1}0H", io.netAddress, io.slotLocate);
                    }
                }
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Empty;
                    if (hilo == 0)
                        tempCmd = "LOW_LEVEL_MIN_WIDTH";
                    else
                        tempCmd = "HIGH_LEVEL_MAX_WIDTH";
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        // Offset 4 skips "240L" or "240H"; five digits follow.
                        String tempValue = tempData.Substring(4, 5);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // Five decimal digits after "!AA": "00150" gives 150.
                        width = Convert.ToUInt32(resp.Substring(3, 5));
                        // This refresh runs for every slot module, remote8K included; entry heads
                        // are "240L" and "240H".
                        if (io.slotLocate >= 0)
                        {
                            offLinekeep = -1;
                            tempData = String.Empty;
                            tempCmd = String.Empty;
                            String tempValue = resp.Substring(3);
                            if (hilo == 0)
                            {
                                tempCmd = "LOW_LEVEL_MIN_WIDTH";
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "240L" + tempValue + "21F";
                                String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                            }
                            else
                            {
                                tempCmd = "HIGH_LEVEL_MAX_WIDTH";
                                tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                tempData = "240H" + tempValue + "21F";
                                String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                            }
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x03;  // 讀取holding Register

                p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, cmdtemp, (byte)(0xA0 + hilo));
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // One register, high byte first: 00 96 gives 150.
                    width = (uint)(rsp[3] * 256 + rsp[4]);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        #endregion

        #region 頻率/計數器其他功能相關函數
        /// <summary>
        /// 設定Gate Mode
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: Signal; 1: Window)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetGateMode_CF(CIO io, ref CmdDebug p, short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The mode digit follows 'A' with a '$' lead, "$01A1" for mode 1 at
                            // address 1; SetModuleMode_CF sends the same letter with a '~' lead.
                            cmd = String.Format("${0:X2}A{1:X1}", io.netAddress, mode);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}A{2:X1}", io.netAddress, io.slotLocate, mode);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("A{0:X1}", mode);  // the standalone body, also for a slot module
                            // GATE_MODE entry with body "Am".
                            String cmdName = "GATE_MODE";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    // Function 0x0F writes two coils at 0x82 from the low byte of mode; mode 1 at
                    // address 1 gives "01 0F 00 82 00 02 01 01".
                    p.cmd = String.Format("{0:X2} {1:X2} 00 82 00 02 01 {2:X2}", io.netAddress, cmdtemp, (byte)(mode & 0xFF));
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得Gate Mode
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: Signal; 1: Window)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetGateMode_CF(CIO io, ref CmdDebug p, ref short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    cmd = String.Format("${0:X2}A", io.netAddress);
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}A", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Empty;
                    tempCmd = "GATE_MODE";
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        // Offset 3 is the digit right after "24A".
                        String tempValue = tempData.Substring(3, 1);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr= IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // The digit is parsed as decimal, so a hex letter throws FormatException.
                        mode = Convert.ToInt16(resp.Substring(3, 1));
                        // This refresh runs for every slot module, remote8K included.
                        if (io.slotLocate >= 0)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "GATE_MODE";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            tempData = "24A" + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取Coil Status

                // Function 0x01 reads the two coils at 0x82; rsp[3] holds them as bits.
                p.cmd = String.Format("{0:X2} {1:X2} 00 82 00 02", io.netAddress, cmdtemp);
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    mode = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定過波器
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="isEnable">是否啟用過波器 (0: 無; 非0: 有)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetFilterStatus_CF(CIO io, ref CmdDebug p, short status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // An 8-channel standalone module takes two hex digits and others one;
                            // the slot form always has two. Status 0x81 on 8 channels at address 1
                            // gives "$01481".
                            if (io.module.cfCh == 8)
                            {
                                cmd = String.Format("${0:X2}4{1:X2}", io.netAddress, status);
                            }
                            else
                            {
                                cmd = String.Format("${0:X2}4{1:X1}", io.netAddress, status);
                            }
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}4{2:X2}", io.netAddress, io.slotLocate, status);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format(io.module.cfCh == 8 ? "4{0:X2}" : "4{0:X1}", status);  // the standalone body, also for a slot module
                            String cmdName = String.Empty;
                            // FILTER_STATUS entry. Its digit count follows cfCh, which is how
                            // GetFilterStatus_CF reads it back.
                            cmdName = "FILTER_STATUS";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 單一位暫存器

                    // The exact ID "7084" writes cfCh coils from 0x380 with function 0x0F and one
                    // data byte, bit n of status going to coil 0x380+n. Other modules set coil
                    // 0x8A off for 0 and on otherwise.
                    if (io.module.ID == "7084")
                    {
                        cmdtemp = 0x0F;  // 設定多個Coils

                        ushort tempval = 0x380;
                        short tempAmount = io.module.cfCh;
                        byte tempByte = 0x01;
                        // With cfCh 8 and status 0x81 at address 1 this gives "01 0F 03 80 00 08
                        // 01 81".
                        p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF, tempByte, status);
                    }
                    else
                    {
                        cmdtemp = 0x05;  // 單一位暫存器

                        if (status == 0)
                            p.cmd = String.Format("{0:X2} {1:X2} 00 8A 00 00", io.netAddress, cmdtemp);
                        else
                            p.cmd = String.Format("{0:X2} {1:X2} 00 8A FF 00", io.netAddress, cmdtemp);
                    }
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得過波器狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="status">過波器狀態 (0: 無; 非0: 有)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetFilterStatus_CF(CIO io, ref CmdDebug p, ref short status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            if (io.useProtocol < 1)
            {
                cmd = String.Empty;
                resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    cmd = String.Format("${0:X2}4", io.netAddress);
                }
                else
                {
                    cmd = String.Format("${0:X2}S{1:X1}4", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    offLinekeep = -1;
                    tempCmd = String.Empty;
                    tempCmd = "FILTER_STATUS";
                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                    if (tempData == String.Empty || offLinekeep < 0)
                        cmdErr = (short)15;
                    else
                    {
                        String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                        String tempValue = string.Empty;
                        // Two digits for 8 channels and one otherwise, right after "244".
                        if (io.module.cfCh == 8)
                            tempValue = tempData.Substring(3, 2);
                        else
                            tempValue = tempData.Substring(3, 1);
                        resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                        cmdErr = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    cmdErr= IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                }
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // The width of the reply value again follows cfCh.
                        if (io.module.cfCh == 8)
                            status = Convert.ToInt16(resp.Substring(3, 2), 16);
                        else
                            status = Convert.ToInt16(resp.Substring(3, 1), 16);
                        // This refresh runs for every slot module, remote8K included.
                        if (io.slotLocate >= 0)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "FILTER_STATUS";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            String tempValue = resp.Substring(3);
                            tempData = "244" + tempValue + "21F";
                            String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                        }

                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取bit狀態

                // The exact ID "7084" reads cfCh coils from 0x380; other modules read coil 0x8A.
                // Either way rsp[3] is the packed first coil byte.
                if (io.module.ID == "7084")
                {
                    cmdtemp = 0x01;  // 讀取bit狀態

                    ushort tempval = 0x380;
                    short tempAmount = io.module.cfCh;
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                }
                else
                {
                    cmdtemp = 0x01;  // 讀取bit狀態

                    p.cmd = String.Format("{0:X2} {1:X2} 00 8A 00 01", io.netAddress, cmdtemp);
                }
                byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    status = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定計數器閘道寬度
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="gateTime">設定時間 (0:6.7sec; 非0:1.7sec)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetFreqGateTime_CF(CIO io, ref CmdDebug p, short gateTimeType)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            // No ASCII form exists: -1 and 0 return 13 before p is touched.
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    return 13;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 單一位暫存器

                    // Function 0x05 on coil 0x8D: 0 writes off and any other type on.
                    if (gateTimeType == 0)
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8D 00 00", io.netAddress, cmdtemp);
                    else
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8D FF 00", io.netAddress, cmdtemp);
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得頻率的量測時間
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="gateTime">設定時間 (0:6.7sec; 非0:1.7sec)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetFreqGateTime_CF(CIO io, ref CmdDebug p, ref short gateTimeType)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            // ASCII protocols get 13 with nothing sent; any value of 1 or more takes the Modbus
            // read.
            if (io.useProtocol < 1)
            {
                cmdErr = 13;
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取Coil Status

                // Reads the coil 0x8D the setter writes; bit 0 of rsp[3] is that coil.
                p.cmd = String.Format("{0:X2} {1:X2} 00 8D 00 01", io.netAddress, cmdtemp); ;
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    gateTimeType = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定LED模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: 01; 1:01)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetLEDMode_CF(CIO io, ref CmdDebug p, short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        // Standalone only: "$AA8m", for example "$0181". A slot module gets 13
                        // before p.cmd is set. There is no store step and no offline test, so the
                        // transport is called whatever isOffline holds.
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("${0:X2}8{1:X1}", io.netAddress, mode);
                        }
                        else
                        {
                            return 13;
                        }

                        p.cmd = cmd;
                        cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x05;  // 寫入單一Coil

                    // Function 0x05 writes coil 0x8E, the coil GetLEDMode_CF reads. 0 writes off
                    // and any other value on.
                    if (mode == 0)
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8E 00 00", io.netAddress, cmdtemp);
                    else
                        p.cmd = String.Format("{0:X2} {1:X2} 00 8E FF 00", io.netAddress, cmdtemp);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得LED模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: 01; 1:01)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetLEDMode_CF(CIO io, ref CmdDebug p, ref short mode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;
                if (io.module.moduleType == -1)
                {
                    // Query "$AA8"; as in the setter there is no offline branch, so the transport
                    // is called whatever isOffline holds.
                    cmd = String.Format("${0:X2}8", io.netAddress);
                }
                else
                {
                    return 13;
                }

                p.cmd = cmd;
                cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    if (resp[0] == '!')
                    {
                        // The digit after "!AA" is parsed as decimal.
                        mode = Convert.ToInt16(resp.Substring(3, 1));
                        cmdErr = (short)0;
                    }
                    else cmdErr = (short)12;
                }
            }
            else
            {
                // Modbus start-----------------------------------------
                byte cmdtemp = 0x01;  // 讀取Coil Status

                // Reads coil 0x8E with function 0x01.
                p.cmd = String.Format("{0:X2} {1:X2} 00 8E 00 01", io.netAddress, cmdtemp);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                // Bit 0 of rsp[3] is coil 0x8E, so mode comes back 0 or 1.
                if (cmdErr == (short)0)
                {
                    // 為正解譯:
                    // 1. cmd[0] 位址
                    // 2. cmd[1] 功能碼
                    // 3. cmd[2] 回應資料長度
                    // 4. cmd[3] 高位元資料
                    // 5. cmd[4] 低位元資料
                    mode = rsp[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定LED顯示數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="data">10進位表現的16位元數值字串；範圍為+FFFF到+0000</param>
        /// <returns>命令執行的結果</returns>
        public static short SetLEDData_CF(CIO io, ref CmdDebug p, String data)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // data is appended to "$AA9" as the caller passes it, with no check of
                            // length or digits; "1234" at address 1 gives "$0191234".
                            cmd = String.Format("${0:X2}9{1}", io.netAddress, data);
                        }
                        else
                        {
                            return 13;
                        }

                        p.cmd = cmd;
                        cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                // There is no Modbus form; 13 is returned with nothing sent.
                case 3:
                    return 13;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得LED顯示數值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="ledData">16位元數值的16進位值；範圍為0x00到0xFF)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetLEDData_CF(CIO io, ref CmdDebug p, ref short ledData)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        {
                            String cmd = String.Empty;
                            String resp = String.Empty;
                            if (io.module.moduleType == -1)
                            {
                                // Query "$AA9"; the reply value is two hex digits after "!AA", so
                                // ledData ranges over 0 to 255.
                                cmd = String.Format("${0:X2}9", io.netAddress);
                            }
                            else
                            {
                                return 13;
                            }

                            p.cmd = cmd;
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                            if (cmdErr == (short)0)
                            {
                                p.responseTime = respTime;
                                p.rec = resp;
                                if (resp[0] != '!') { cmdErr = (short)12; }
                                else
                                {
                                    ledData = Convert.ToInt16(resp.Substring(3, 2), 16);
                                }
                            }
                            return cmdErr;
                        }
                    }
                    break;
                case 1:
                case 3:
                    return 13;
            }
            return cmdErr;
        }
        #endregion

        #region 頻率功能相關函數
        /// <summary>
        /// 設定頻率模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="freqMode">頻率模式 (0: High; 1:Low)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetFreqMode_CF(CIO io, ref CmdDebug p, short freqMode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // freqMode goes out as two hex digits after "FH": 3 at address 1 gives
                            // "@01FH03".
                            cmd = String.Format("@{0:X2}FH{1:X2}", io.netAddress, freqMode);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}FH{2:X2}", io.netAddress, io.slotLocate, freqMode);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("FH{0:X2}", freqMode);  // the standalone body, also for a slot module
                            String cmdName = String.Empty;
                            // MODULE_FREQMODE entry with body "FHxx".
                            cmdName = "MODULE_FREQMODE";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    // Function 0x0F writes cfCh coils from 0x340 with one data byte, bit n to coil
                    // 0x340+n; cfCh 8 and freqMode 3 at address 1 give "01 0F 03 40 00 08 01 03".
                    ushort tempval = 0x340;
                    short tempAmount = io.module.cfCh;
                    byte tempByte = 0x01;
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF, tempByte, freqMode);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得目前的頻率模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="freqMode">頻率模式 (0: High; 1:Low)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetFreqMode_CF(CIO io, ref CmdDebug p, ref short freqMode)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("@{0:X2}FH", io.netAddress);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}FH", io.netAddress, io.slotLocate);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "MODULE_FREQMODE";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 4 skips "40FH"; two digits follow.
                                String tempValue = tempData.Substring(4, 2);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }

                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Two hex digits after "!AA".
                                freqMode = Convert.ToInt16(resp.Substring(3, 2), 16);
                                // This refresh runs for every slot module, remote8K included.
                                if (io.slotLocate >= 0 )
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = "MODULE_FREQMODE";
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "40FH" + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    byte cmdtemp = 0x01;  // 讀取bit狀態

                    ushort tempval = 0x340;
                    short tempAmount = io.module.cfCh;
                    // Reads cfCh coils from 0x340; rsp[3] holds the first eight as bits.
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)0)
                    {
                        freqMode = rsp[3];
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定頻率Timeout時間
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="freqTimeout">Timeout time (從 160 ms到17 min不等)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetFreqTimeout_CF(CIO io, ref CmdDebug p, short freqTimeout)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Two hex digits after "FT": 0x20 at address 1 gives "@01FT20"; values
                            // above 0xFF give more digits.
                            cmd = String.Format("@{0:X2}FT{1:X2}", io.netAddress, freqTimeout);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}FT{2:X2}", io.netAddress, io.slotLocate, freqTimeout);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("FT{0:X2}", freqTimeout);  // the standalone body, also for a slot module
                            String cmdName = String.Empty;
                            // MODULE_FREQTIMEOUT entry with body "FTxx".
                            cmdName = "MODULE_FREQTIMEOUT";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x06;  // 單一寫入

                    ushort tempval = 0xA0;
                    // Function 0x06 writes register 0xA0, high byte first; 0x20 at address 1 gives
                    // "01 06 00 A0 00 20".
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)(freqTimeout / 256) & 0xFF, (byte)(freqTimeout % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }
        /// <summary>
        /// 取得頻率Timeout時間
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="freqTimeout">Timeout time (從 160 ms到17 min不等)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetFreqTimeout_CF(CIO io, ref CmdDebug p, ref short freqTimeout)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("@{0:X2}FT", io.netAddress);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}FT", io.netAddress, io.slotLocate);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "MODULE_FREQTIMEOUT";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 4 skips "40FT"; two digits follow.
                                String tempValue = tempData.Substring(4, 2);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr= IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }

                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Two hex digits after "!AA".
                                freqTimeout = Convert.ToInt16(resp.Substring(3, 2), 16);
                                if (io.slotLocate >= 0 && !io.module.remote8K)
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = "MODULE_FREQTIMEOUT";
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "40FT" + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    byte cmdtemp = 0x03;  // 讀取暫存器

                    ushort tempval = 0xA0;
                    ushort tempAmount = 0x0001;
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)0)
                    {
                        // One register, high byte first; the cast to short makes values of 0x8000
                        // and more negative.
                        freqTimeout = (short)(rsp[3] * 256 + rsp[4]);
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定XOR模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: 不使用; 1:HI/LO Signal or Filter使用 2:指定Filter)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetXOR_CF(CIO io, ref CmdDebug p, short xor)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Two hex digits after 'X': 0x0F at address 1 gives "$01X0F".
                            cmd = String.Format("${0:X2}X{1:X2}", io.netAddress, xor);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}X{2:X2}", io.netAddress, io.slotLocate, xor);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("X{0:X2}", xor);  // the standalone body, also for a slot module
                            String cmdName = String.Empty;
                            // MODULE_XOR entry with body "Xxx".
                            cmdName = "MODULE_XOR";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    ushort tempval = 0x3A0;
                    short tempAmount = io.module.cfCh;
                    byte tempByte = 0x01;
                    // Function 0x0F writes cfCh coils from 0x3A0, one bit of xor per coil starting
                    // from bit 0.
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF, tempByte, xor);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得目前的XOR模式
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="mode">模式 (0: 不使用; 1:HI/LO Signal or Filter使用 2:指定Filter)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetXOR_CF(CIO io, ref CmdDebug p, ref short xor)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("${0:X2}X", io.netAddress);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}X", io.netAddress, io.slotLocate);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "MODULE_XOR";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 3 is right after "24X"; two digits follow.
                                String tempValue = tempData.Substring(3, 2);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr= IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Two hex digits after "!AA". The refresh below runs for every
                                // slot module, remote8K included.
                                xor = Convert.ToInt16(resp.Substring(3, 2), 16);
                                if (io.slotLocate >= 0 )
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = "MODULE_XOR";
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "24X" + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    byte cmdtemp = 0x01;  // 讀取bit狀態

                    ushort tempval = 0x3A0;
                    short tempAmount = io.module.cfCh;
                    // Reads cfCh coils from 0x3A0; rsp[3] holds the first eight as bits.
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)0)
                    {
                        xor = rsp[3];
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定 Stop On Overflow
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="ovf">是否啟動 Stop On Overflow (非0:啟動; 0:無效果)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetStopCntOnOvflow_CF(CIO io, ref CmdDebug p, short ovf)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Two hex digits after "SC": ovf 1 at address 1 gives "@01SC01".
                            cmd = String.Format("@{0:X2}SC{1:X2}", io.netAddress, ovf);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}SC{2:X2}", io.netAddress, io.slotLocate, ovf);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = String.Format("SC{0:X2}", ovf);  // the standalone body, also for a slot module
                            String cmdName = String.Empty;
                            // MODULE_STOPONOVERFLOW entry with body "SCxx".
                            cmdName = "MODULE_STOPONOVERFLOW";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x0F;  // 立即命令

                    ushort tempval = 0x360;
                    short tempAmount = io.module.cfCh;
                    byte tempByte = 0x01;
                    // Function 0x0F writes cfCh coils from 0x360, one bit of ovf per coil starting
                    // from bit 0.
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF, tempByte, ovf);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }
        /// <summary>
        /// 取得 Stop On Overflow
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="ovf">是否啟動 Stop On Overflow (非0:啟動; 0:無效果)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetStopCntOnOvflow_CF(CIO io, ref CmdDebug p, ref short ovf)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("@{0:X2}SC", io.netAddress);
                        }
                        else
                        {
                            cmd = String.Format("@{0:X2}S{1:X1}SC", io.netAddress, io.slotLocate);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "MODULE_STOPONOVERFLOW";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 4 skips "40SC"; two digits follow.
                                String tempValue = tempData.Substring(4, 2);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Two hex digits after "!AA".
                                ovf = Convert.ToInt16(resp.Substring(3, 2), 16);
                                if (io.slotLocate >= 0 && !io.module.remote8K)
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = "MODULE_STOPONOVERFLOW";
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "40SC" + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    byte cmdtemp = 0x01;  // 讀取bit狀態

                    ushort tempval = 0x360;
                    short tempAmount = io.module.cfCh;
                    // Reads cfCh coils from 0x360; rsp[3] holds the first eight as bits.
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)0)
                    {
                        ovf = rsp[3];
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定低通濾波器的時間常數
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="filter">時間常數(0 - 65535)</param>
        /// <returns>命令執行的結果</returns>
        public static short SetLowPassFilter_CF(CIO io, ref CmdDebug p, short chIndex, int filter)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempCmd;
            String cmdName;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The channel and five decimal digits follow command digit 0: filter
                            // 1000 on channel 1 at address 1 gives "$010101000".
                            cmd = String.Format("${0:X2}0{1:X1}{2:D5}", io.netAddress, chIndex, filter);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}C{2:X1}0{3:D5}", io.netAddress, io.slotLocate, chIndex, filter);
                        }

                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Format("0{0:X1}{1:D5}", chIndex, filter);  // the standalone body, also for a slot module
                            cmdName = String.Empty;
                            // Per-channel entry CHn_LOWPASS_FILTERTIME with body "0n" plus the
                            // five digits.
                            cmdName = String.Format("CH{0}_LOWPASS_FILTERTIME", chIndex);
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    short cmdtemp = 0x06;  // 暫存器寫入

                    ushort tempval = 0xA1;
                    // Channels share registers in groups: 0 and 1 use 0xA1, 2 and 3 use 0xA2, and
                    // 4 to 7 use 0xA3; any other index keeps 0xA1.
                    switch (chIndex)
                    {
                        case 0:
                        case 1:
                            tempval = 0xA1;
                            break;
                        case 2:
                        case 3:
                            tempval = 0xA2;
                            break;
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            tempval = 0xA3;
                            break;
                    }
                    // Function 0x06 writes the value high byte first; filter 1000 on channel 2 at
                    // address 1 gives "01 06 00 A2 03 E8".
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)(filter / 256) & 0xFF, (byte)(filter % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)ErrCode.SUCCESS)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得低通濾波器的時間常數
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="filter">時間常數(0 - 65535)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetLowPassFilter_CF(CIO io, ref CmdDebug p, short chIndex, ref int filter)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("${0:X2}0{1:X1}", io.netAddress, chIndex);
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}C{2:X1}0", io.netAddress, io.slotLocate, chIndex);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = String.Format("CH{0}_LOWPASS_FILTERTIME", chIndex);
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 4 skips "240" and the channel digit; five digits follow.
                                String tempValue = tempData.Substring(4, 5);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr= IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Five decimal digits, 0 to 65535.
                                filter = Convert.ToInt32(resp.Substring(3, 5));
                                // This refresh runs for every slot module; the entry head is "240"
                                // and the channel in decimal.
                                if (io.slotLocate >= 0)
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = String.Format("CH{0}_LOWPASS_FILTERTIME", chIndex);
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "240" + chIndex.ToString() + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    // Modbus start-----------------------------------------
                    byte cmdtemp = 0x03;  // 讀取暫存器

                    ushort tempval = 0xA1;
                    // Same channel grouping as the setter, so channels in one group read the same
                    // register.
                    switch (chIndex)
                    {
                        case 0:
                        case 1:
                            tempval = 0xA1;
                            break;
                        case 2:
                        case 3:
                            tempval = 0xA2;
                            break;
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                            tempval = 0xA3;
                            break;
                    }
                    ushort tempAmount = 0x0001;
                    p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, tempval / 256, tempval % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                    byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rsp = new byte[1024];
                    cmdErr = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref rlen, rsp, ref respTime);
                    if (cmdErr == (short)0)
                    {
                        // High byte first: 03 E8 gives 1000.
                        filter = rsp[3] * 256 + rsp[4];
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                        cmdErr = (short)0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    }
                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 回復預設值
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <returns>命令執行的結果</returns>
        public static short RecoverDefault_CF(CIO io, ref CmdDebug p)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        // Slot modules only: "$AASsXR", for example "$01S2XR"; a standalone module
                        // and any Modbus protocol get 13.
                        if (io.module.moduleType == -1)
                        {
                            return 13;
                        }
                        else
                        {
                            cmd = String.Format("${0:X2}S{1:X1}XR", io.netAddress, io.slotLocate);
                        }

                        p.cmd = cmd;
                        cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    break;
                case 1:
                case 3:
                    return 13;
            }
            return cmdErr;
        }
        #endregion

        #region 同步計數相關函數

        /// Cmd: Sn DName aaab [chk] cr
        /// Response (Non-Error): !(Value) [chk] cr
        /// Set the X(DName) encoder to Y (Mode)
        /// Attribute: Set
        /// Level: 2

		/// <summary>
        /// 設定同步計數器的模式
		/// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">Channel Index (0~7)</param>
        /// <param name="mode">Z計數器模式 (0: 16 bit mode; 1:32 bit mode)</param>
		/// <returns>命令執行的結果</returns>
		public static short SetEncoderMode_CF(CIO io, ref CmdDebug p, short chIndex ,byte mode)
		{
			short rlen = 0;
			short cmdErr = 0;
			short respTime = 0;
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					{
						String cmd = String.Empty;
						String resp = String.Empty;                        
						if (io.module.moduleType == -1)
						{
							// Standalone only: "$AAD", then the channel and mode digits; mode 1 on
							// channel 0 at address 1 gives "$01D01".
							cmd = String.Format("${0:X2}D{1:X1}{2:X1}", io.netAddress, chIndex, mode);
						}
						else
						{
							return 13;
						}

						p.cmd = cmd;
						cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
						if (cmdErr == (short)0)
						{
							p.responseTime = respTime;
							p.rec = resp;
							if (resp[0] != '!') { cmdErr = (short)12; }
						}
                        return cmdErr;
					}
					break;
				case 1:
				case 3:
					return 13;
			}
			return cmdErr;
        }

        /// Set Synchronized Sampling
        /// Cmd: #**
        /// Response (Non-Error): !(Value) [chk] cr
        /// Issue the software synchronized sampling command: #**
        /// Attribute: Set
        /// Level: 2
        /// 說明：送出同步命令到8093
        /// Note: This commmand is for I/O module internal use. Host PC would
        ///        issue the '#**' command after issued the ASCII synchronized
        ///         sampling commands setting.

		/// <summary>
		/// 同步指令
		/// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <returns>命令執行的結果</returns>
		public static short SetSync(CIO io,ref CmdDebug p)
		{
			short rlen = 0;
			short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
				case 0:
					{
						String cmd = String.Empty;
						String resp = String.Empty;                        
						if (io.module.moduleType == -1)
						{
							// The sync command carries no address.
							cmd = "#**";
						}
						else
						{
							return 13;
						}

						p.cmd = cmd;
                        // p.cmdType is set to Broadcast before the send and stays so afterwards;
                        // methods that do not reset cmdType see it on a reused p.
                        p.cmdType = (int)DCONCmdType.Broadcast;
                        // No reply is checked: the transport's result is returned as it is, and
                        // p.rec and p.responseTime are not written.
                        cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                        return cmdErr;
					}
					break;
				case 1:
				case 3:
					return 13;
			}
			return cmdErr;

        }
        /// Get Synchronized Sampling Write Count
        /// Cmd: $AAS1W
        /// Response (Non-Error): !(Value) [chk] cr
        /// The update counter of syn. sampling is recod in this countr.
        /// This counter returned synchronized sampling write count value
        /// Attribute: Read
        /// Level: 2
        /// Range: 0 ~ 0xffff (0 ~ 65535)

		/// <summary>
        /// 同步計數更新次數
		/// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="cnt">同步計數更新次數</param>
        /// <returns>命令執行的結果</returns>
		public static short GetWriteCnt(CIO io,ref CmdDebug p,ref ushort cnt)
		{
			short rlen = 0;
			short cmdErr = 0;
			short respTime = 0;
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					{
                        String cmd = String.Empty;
                        String resp = String.Empty;
						if (io.module.moduleType == -1)
						{
							return 13;
						}
						else
						{
							// Slot modules only: "$AASsW".
							cmd = String.Format("${0:X2}S{1:X1}W", io.netAddress, io.slotLocate);
						}

						p.cmd = cmd;
						cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
						if (cmdErr == (short)0)
						{
                            p.responseTime = respTime;
                            p.rec = resp;
							if (resp[0] != '!') { cmdErr = (short)12; }
							else
							{
								// Five decimal digits after "!AA"; Convert.ToUInt16 throws
								// OverflowException above 65535.
								cnt = Convert.ToUInt16(resp.Substring(3,5));
							}
						}
                        return cmdErr;
					}
					break;
				case 1:
				case 3:
					return 13;
			}
			return cmdErr;
        }


		/// <summary>
		/// Reads a one-digit status for a slot module's channel with "$AASsCnZ"; standalone modules
		/// and Modbus protocols get 13 with nothing sent.
		/// </summary>
		public static short Get93ZIndex(CIO io, ref CmdDebug p,short chIndex ,ref short status)
		{
			short rlen = 0;
			short cmdErr = 0;
			short respTime = 0;
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					{
                        String cmd = String.Empty;
                        String resp = String.Empty;
						if (io.module.moduleType == -1)
						{
							return 13;
						}
						else
						{
							cmd = String.Format("${0:X2}S{1:X1}C{2:X1}Z",io.netAddress,io.slotLocate,chIndex);
						}

						p.cmd = cmd;
						cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
						if (cmdErr == (short)0)
						{
							p.responseTime = respTime;
							p.rec = resp;
							if (resp[0] != '!') { cmdErr = (short)12; }
							else
							{
								// One decimal digit after "!AA".
								status = Convert.ToInt16(resp.Substring(3, 1));
							}
						}
                        return cmdErr;
					}
					break;
				case 1:
				case 3:
					return 13;
			}
			return cmdErr;
        }
		/// Read Counter Mode
		/// Cmd: $AAS1
		/// Response (Non-Error): !(Value) [chk] cr
		/// Range: 0 ~ 0xFFFF 
		/// Attribute: RO

		public static short GetEncoderMode_CF(CIO io, ref CmdDebug p,short chIndex ,byte[] mode,byte[] status)
		{
			// Standalone only: chIndex goes where a slot number would, giving "$AAS" and the
			// channel, "$01S0" for channel 0 at address 1.
			short rlen = 0;
			short cmdErr = 0;
			short respTime = 0;
			switch(io.useProtocol)
			{
				case -1:
				case 0:
					{
                        String cmd = String.Empty;
                        String resp = String.Empty;
						if (io.module.moduleType == -1)
						{
							cmd = String.Format("${0:X2}S{1:X1}",io.netAddress,chIndex);
						}
						else
						{
							return 13;
						}

						p.cmd = cmd;
						cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
						if (cmdErr == (short)0)
						{
							p.responseTime = respTime;
							p.rec = resp;
							if (resp[0] != '!') { cmdErr = (short)12; }
							else
							{
								// Two hex digits after "!AA", each expanded into four entries, the
								// first into mode and the second into status. Reply "!0131" gives
								// 3 for mode and 1 for status.
								uint value = Convert.ToUInt32(resp.Substring(3,1),16);
								Protocol.toBinary(value,4,mode);

								value = Convert.ToUInt32(resp.Substring(4,1),16);
								Protocol.toBinary(value,4,status);
							}
						}
                        return cmdErr;
					}
					break;
				case 1:
				case 3:
					return 13;
			}
			return cmdErr;
        }

        #endregion

        /// <summary>
        /// 讀取DI,XOR和LPF設定
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="diXOR">DI値</param>
        /// <param name="diLPF">XOR値</param>
        /// <param name="diXORBit">DI値(Bit陣列)</param>
        /// <param name="diLPFBit">XOR値(Bit陣列)</param>
        /// <returns>命令執行的結果</returns>
        public static short ReadDI_XOR_LPF(CIO io, ref CmdDebug p, ref uint diXOR, ref uint diLPF, byte[] diXORBit, byte[] diLPFBit)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            p.cmdType = -1;
            if (io.useProtocol < 1)
            {
                String cmd = String.Empty;
                String resp = String.Empty;
                // Only the standalone form "@AADI" is built; for a slot module cmd stays empty.
                if (io.module.moduleType == -1)
                {
                    cmd = String.Format("@{0:X2}DI", io.netAddress);
                }
                p.cmd = cmd;
                if (io.isOffline)
                {
                    // Offline returns a fixed all-zero reply for every module, as the counter
                    // reads return a zero reading offline.
                    cmdErr = (short)0;
                    resp = "!010000";
                }
                else
                {
                    cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, cmd, ref resp, ref respTime);
                }

                if (cmdErr == (short)0)
                {
                    p.responseTime = respTime;
                    p.rec = resp;
                    // The reply is parsed only for a standalone module; otherwise the bit arrays
                    // below are filled from the values diXOR and diLPF already hold.
                    if (io.module.moduleType == -1)
                    {
                        if (resp[0] == '!')
                        {
                            // Two hex digits each: "!01F00F" gives diXOR 0xF0 and diLPF 0x0F.
                            diXOR = Convert.ToUInt32(resp.Substring(3, 2), 16);
                            diLPF = Convert.ToUInt32(resp.Substring(5, 2), 16);

                            cmdErr = (short)0;
                        }
                        else return (short)12;
                    }

                    // Each value is spread over cfCh entries of its array.
                    Protocol.toBinary(diXOR, io.module.cfCh, diXORBit);
                    Protocol.toBinary(diLPF, io.module.cfCh, diLPFBit);
                }
                return cmdErr;
            }
            else
            {
                // Modbus start-----------------------------------------
                short cmdtemp = 0x01;  // 讀取bit狀態
                
                // The XOR bits are read as cfCh coils from 0x20.
                ushort startAddr = 0x0020;
                ushort tempAmount = (ushort)io.module.cfCh;
                p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, startAddr / 256, startAddr % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    // rsp[3] holds the first eight coils only, so bits beyond eight channels are
                    // not read.
                    diXOR = rsp[3];
                    Protocol.toBinary(diXOR, io.module.cfCh, diXORBit);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }

                short cmdErr0 = cmdErr;
                cmdtemp = 0x01;  // 讀取bit狀態

                // The LPF bits are read as cfCh coils from 0x28. A failure of the XOR read is kept
                // below.
                startAddr = 0x0028;
                tempAmount = (ushort)io.module.cfCh;
                p.cmd = String.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, cmdtemp, startAddr / 256, startAddr % 256, (byte)((uint)tempAmount / 256) & 0xFF, (byte)((uint)tempAmount % 256) & 0xFF);
                cmd = Protocol.ModbusStrToByte(p.cmd);
                rsp = new byte[1024];
                cmdErr = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref rlen, rsp, ref respTime);
                if (cmdErr == (short)0)
                {
                    diLPF = rsp[3];
                    Protocol.toBinary(diLPF, io.module.cfCh, diLPFBit);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                    cmdErr = (short)0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(rsp, rlen);
                }
                if (cmdErr0 != (short)0) cmdErr = cmdErr0;
            }
            return cmdErr;
        }

        /// <summary>
        /// 設定電池備援狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="status">電池使用狀態 (0: 切換時間為0秒; 1:切換時間為2mins; 2:切換時間為5秒)</param>
        /// <returns>命令執行的結果</returns>
        public static short EnableBatteryBackup_CF(CIO io, ref CmdDebug p, short status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == -1)
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // Two hex digits after "BB": status 2 at address 1 gives "@01BB02".
                            cmd = String.Format("@{0:X2}BB{1:X2}", io.netAddress, status);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLinekeep = -1;
                            String tempCmd = cmd.Substring(3);
                            String cmdName = String.Empty;
                            // BATTERY_BACKUP_STATUS entry with body "BBxx".
                            cmdName = "BATTERY_BACKUP_STATUS";
                            resp = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, String.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, tempCmd);
                            if (offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                                cmdErr = (short)0;
                        }
                        if (!io.isOffline)
                        {
                            // Online, the live result replaces the store step's result.
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                        }
                        return cmdErr;
                    }
                    return 13;  // a slot module: no slot command is built here, nothing is sent
                case 1:
                case 3:
                    ushort tempval = 0x300;
                    byte[] data = new byte[1];
                    data[0] = (byte)status;
                    // The write goes through ModFun.modWriteCoils with start 0x300, cfCh coils and
                    // one data byte holding status; p is passed by reference to the helper, and
                    // nothing in this method writes p.rec or p.responseTime on this path.
                    cmdErr = ModFun.modWriteCoils(io, ref p, tempval, io.module.cfCh, 1, data);
                    if (cmdErr == (short)0)
                    {
                        cmdErr = (short)0;
                    }

                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }

        /// <summary>
        /// 取得電池備援狀態
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="status">電池使用狀態 (0: 切換時間為0秒; 1:切換時間為2mins; 2:切換時間為5秒)</param>
        /// <returns>命令執行的結果</returns>
        public static short GetBatteryBackup_CF(CIO io, ref CmdDebug p, ref int status)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            String cmd, resp;
            int offLinekeep;
            String tempData;
            String tempCmd;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == -1)
                    {
                        cmd = String.Empty;
                        resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("@{0:X2}BB", io.netAddress);
                        }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            offLinekeep = -1;
                            tempCmd = String.Empty;
                            tempCmd = "BATTERY_BACKUP_STATUS";
                            tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                            if (tempData == String.Empty || offLinekeep < 0)
                                cmdErr = (short)15;
                            else
                            {
                                String replyLead = Convert.ToChar(Convert.ToByte(tempData.Substring(tempData.Length - 3, 2), 16)).ToString();
                                // Offset 4 skips "40BB"; two digits follow.
                                String tempValue = tempData.Substring(4, 2);
                                resp = String.Format("{0}{1:X2}{2}", replyLead, io.netAddress, tempValue);
                                cmdErr = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }
                            else
                            {
                                // Two hex digits after "!AA", stored into an int.
                                status = Convert.ToInt16(resp.Substring(3, 2), 16);
                                if (io.slotLocate >= 0)
                                {
                                    offLinekeep = -1;
                                    tempCmd = String.Empty;
                                    tempCmd = "BATTERY_BACKUP_STATUS";
                                    tempData = OffLineIO.GetCmd(io.slotLocate, tempCmd, ref offLinekeep);
                                    String tempValue = resp.Substring(3);
                                    tempData = "40BB" + tempValue + "21F";
                                    String temp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLinekeep, tempCmd, tempData);
                                }
                            }
                        }
                        return cmdErr;
                    }
                    return 13;  // a slot module: no slot command is built here, nothing is sent
                case 1:
                case 3:
                    short cmdtemp = 0x01;  // 暫存器讀取

                    ushort tempval = 0x300;
                    byte[] data = new byte[1];
                    // ModFun.modReadCoils reads from 0x300 with function 0x01, cfCh coils and one
                    // data byte; status is that byte.
                    cmdErr = ModFun.modReadCoils(io, ref p, cmdtemp, tempval, io.module.cfCh, 1, data);
                    if (cmdErr == (short)0)
                    {
                        status = data[0];
                        cmdErr = (short)0;
                    }

                    break;
                default:
                    cmdErr = 13;
                    break;
            }
            return cmdErr;
        }


        /// <summary>
        /// GetSync 相關Function--編碼器
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <param name="chIndex">ch index (0~7)</param>
        /// <param name="EncoderVal">讀值</param>
        /// <returns>命令執行的結果</returns>
        public static short GetSync_Encode(CIO io, ref CmdDebug p,short chIndex ,ref int EncoderVal)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == -1)
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;                        
                        if (io.module.moduleType == -1)
                        {
                            // Standalone only: "$AAZn", for example "$01Z2" for channel 2 at
                            // address 1.
                            cmd = String.Format("${0:X2}Z{1:X1}", io.netAddress,chIndex);
                        }
                        p.cmd = cmd;

                        // The ID test takes the first two characters, so an ID shorter than two
                        // characters makes Substring throw.
                        if (io.module.ID.Substring(0,2) == "87")
                        {
                            // Module support firmware sync, but don't support get individual channel sync counter.
                            return 13;
                        }
                        else
                        {
                            cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);
                        }
                        if (cmdErr == (short)0)
                        {
                            p.responseTime = respTime;
                            p.rec = resp;
                            if (resp[0] != '!') { cmdErr = (short)12; }

                            else
                            {
                                // The value is the eight hex digits right after the lead
                                // character, starting at index 1, read as two's complement.
                                EncoderVal = Convert.ToInt32(resp.Substring(1, 8), 16);
                            }
                        }
                        return cmdErr;
                    }
                    return 13;  // a slot module: no slot command is built here, nothing is sent
                case 1:
                case 3:
                    return 13;
			}
            return cmdErr;
        }

        /// <summary>
        /// 同步取數編碼器
        /// </summary>
        /// <param name="io">I-87K 實例</param>
        /// <param name="p">傳輸指令的統一結構</param>
        /// <returns>命令執行的結果</returns>
        public static short SetSyncData(CIO io, ref CmdDebug p)
        {
            short rlen = 0;
            short cmdErr = 0;
            short respTime = 0;
            // Broadcast: the transport awaits no reply to the sync command.
            p.cmdType = (int)DCONCmdType.Broadcast;
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == -1)
                    {
                        String cmd = String.Empty;
                        String resp = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = "#**";
                        }
                        // delayTime is set to 20 on io itself and nothing here restores it, so
                        // later calls on the same io see 20.
                        io.delayTime = 20;
                        p.cmd = cmd;

                        // Modules do not response after Sync command recieved: the broadcast awaits no reply.
                        cmdErr = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref resp, ref respTime);

                        // The transport result is discarded and 0 is returned, since no reply is
                        // expected.
                        cmdErr = (short)0;

                        return cmdErr;
                    }
                    return 13;  // a slot module: no slot command is built here, nothing is sent
                case 1:
                case 3:
                    return 13;
            }
            return cmdErr;
        }        
    }
}
