/*
 * Builds, sends and parses digital I/O, counter, latch, watchdog and PWM commands for one module
 * described by a CIO object. It speaks either the ASCII DCON protocol (io.useProtocol below 1, or
 * the Default and DCON enum values) or Modbus. On the DCON side a method formats a command from
 * io.netAddress, plus io.slotLocate for slot modules, sends it through IOAPI.doDCONCmd and checks
 * the reply's first character, mapping an unexpected one to ErrorCode.CIO_NotSupport. On the
 * Modbus side it writes a spaced hex frame into p.cmd, converts it with Protocol.ModbusStrToByte,
 * sends it through IOAPI.doModbusCmd and decodes values from respArr. Several setters also store
 * their command in OffLineIO, and the matching getters rebuild a reply from that record when
 * io.isOffline is set.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace LANNOTRA
{
    ///<summary>
    ///Class DIOProtocol.<br></br>
    ///提供Host與Module通訊DI/DO功能相關的Protocol，支持CIO內定義模組型號。<br></br>
    ///!可依Function回傳值判斷有無成功存取;"回傳值=0為成功"；意義：ErrorCode。<br></br>
    ///?Module回應(通訊成功)但不支援該功能；意義:Not support.<br></br>
    ///由於DCON Protocol與Modbus通訊觀念上的差異，從Host通訊下Protocol Cmd時須留意下Cmd的通訊Level。
    ///</summary>   
    public static class DIOProtocol
    {
        /// <summary>
        /// WriteDO 把Value值從Host透過CIO裡所定義的通訊參數,輸出到Module相對應參數的Channel。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="doValue">DO value。</param>
        /// <returns>回傳值</returns>
        public static short WriteDO(CIO io, ref CmdDebug p, uint doValue)
        {
            // retx receives the reply length from the transport. The Modbus branch passes it to
            // Protocol.ModbusByteToStr, so only that many bytes of the 1024-byte respArr show up
            // in p.rec.
            short retx = 0;
            // respTime is filled by the transport call and copied into p.responseTime once a call
            // returns, so callers can see how long the module took to answer.
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;

            // toByte rounds the DO channel count up to whole bytes, so 12 channels give 2. In this
            // method only the Modbus branch uses it, for the byte count field and for the number
            // of value bytes it appends.
            doByteLen = toByte(io.module.doCh);
            //DCON Protocol
            if (io.useProtocol < 1)
            {
                // dcomCmd is the ASCII command sent to the module, and dcomRec receives the
                // module's reply text from doDCONCmd.
                string dcomCmd = string.Empty;
                string dcomRec = string.Empty;

                #region Set command string
                // IO_CUMM modules take "@AA" followed by the value in as many hex digits as the
                // channel count needs: one digit for up to 4 channels, two up to 8, four up to 16,
                // six up to 24, and eight above that. Example: address 1, 8 channels and doValue
                // 0x5A give "@015A".
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // The X widths are minimum widths in .NET formatting, so a doValue wider than
                    // the channel count allows prints extra digits instead of being cut. Callers
                    // must keep doValue within the module's channel bits.
                    if (io.module.doCh <= 4)
                        dcomCmd = string.Format("@{0:X2}{1:X1}", io.netAddress, doValue);
                    else if (io.module.doCh > 4 && io.module.doCh <= 8)
                        dcomCmd = string.Format("@{0:X2}{1:X2}", io.netAddress, doValue);
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        dcomCmd = string.Format("@{0:X2}{1:X4}", io.netAddress, doValue);
                    else if (io.module.doCh > 16 && io.module.doCh <= 24)
                        dcomCmd = string.Format("@{0:X2}{1:X6}", io.netAddress, doValue);
                    else dcomCmd = string.Format("@{0:X2}{1:X8}", io.netAddress, doValue);
                }
                else
                {
                    // Slot modules put "S" and the slot number after the address. Up to 8 channels
                    // use the "#AAS{slot}00" form with only the low byte, so slot 2 and 0x5A give
                    // "#01S2005A". From 9 to 16 channels the value is masked to 16 bits after "@",
                    // and wider modules send all 32 bits.
                    if (io.module.doCh <= 8)
                        dcomCmd = string.Format("#{0:X2}S{1}00{2:X2}", io.netAddress, io.slotLocate, doValue & 0xFF);
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        dcomCmd = string.Format("@{0:X2}S{1}{2:X4}", io.netAddress, io.slotLocate, doValue & 0xFFFF);
                    else
                        dcomCmd = string.Format("@{0:X2}S{1}{2:X8}", io.netAddress, io.slotLocate, doValue);
                }
                #endregion
                // p.cmd is set before sending, so the caller can see what was tried even when the
                // transport fails.
                p.cmd = dcomCmd;

                // doDCONCmd sends the string and fills dcomRec, retx and respTime. A nonzero
                // result is a transport or configuration error code, which this method returns
                // unchanged without reading dcomRec.
                retVal = IOAPI.doDCONCmd(io, p, ref retx, dcomCmd, ref dcomRec, ref respTime);
                if (retVal == 0)
                {
                    // Response time and reply text are copied into p only after a successful send.
                    // On a transport error p keeps only the command.
                    p.responseTime = respTime;
                    p.rec = dcomRec;
                    // For these "@" and "#" output commands, '>' is the only accepted first
                    // character. Any other character, such as the '?' a module returns when it
                    // rejects a command, becomes CIO_NotSupport.
                    if (dcomRec[0] == '>')
                    {
                        retVal = 0;
                    }
                    else
                    {
                        // If the host watchdog flag is set, the rejection is reported through
                        // EventCenter as a caution. Its text tells the user that the module is
                        // holding its safe value and that the WDT status must be cleared before
                        // output.
                        if (io.wdtTimeout)
                        {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        // CIO_NotSupport is returned whether or not the watchdog flag was set. The
                        // event is the only sign that the watchdog may be the cause.
                        retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                }

                // The DCON branch returns here. The Modbus branch below has its own return paths.
                return retVal;
            }
            else //Modbus Protocol
            {
                // Modbus function 0F (write multiple coils) starts at coil 0. Its quantity is the
                // DO channel count and its byte count is toByte(doCh), then doValue low byte first.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 00 00 00 " + string.Format("{0:X2} {1:X2}", io.module.doCh, doByteLen);
                // Value bytes are appended low byte first, each as two hex digits after a space.
                // doValue 0x1234 on a 16-channel module adds " 34 12" after the byte count "02".
                for (short i = 0; i < doByteLen; i++)
                    p.cmd += string.Format(" {0:X2}", (doValue >> (8 * i)) & 0xFF);
                // ModbusStrToByte turns the spaced hex text in p.cmd into the byte array that is
                // handed to the transport. p.cmd itself stays readable text for the caller.
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                // respArr is a fixed 1024-byte buffer for the transport to fill. Only the first
                // retx bytes hold the reply.
                byte[] respArr = new byte[1024];
                // The frame length is cast to short to match the transport's signature. retx and
                // respTime come back through ref.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The Modbus success path does not look inside respArr. A zero result from
                    // doModbusCmd counts as a completed write.
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    // In the Modbus branch the watchdog caution is raised whenever io.wdtTimeout
                    // is set, on success and on failure alike. The DCON branch raises it only when
                    // the module rejects the command.
                    if (io.wdtTimeout)
                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    // Success returns 0 after p has been filled with the reply and timing.
                    return 0;
                }
                else
                {
                    // On failure the watchdog caution is still raised when flagged, and p still
                    // gets the partial reply bytes, so a failed exchange can be inspected before
                    // the error code is returned.
                    if (io.wdtTimeout)
                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// WriteDOBit 從Host透過CIO裡所定義的通訊參數,在Module相對應參數的Channel輸出Bit值。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="chIndex">DO Channel index(0~n)。</param>
        ///<param name="bitValue">0:Off ； 1:On。</param>
        /// <returns>回傳值</returns>
        public static short WriteDOBit(CIO io, ref CmdDebug p, int chIndex, int bitValue)
        {
            // retx, respTime and retVal have the same roles as in WriteDO. The single-bit command
            // does not carry a value width, so only the channel index and bit are formatted.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // doByteLen is computed from doCh as in the other DO methods. The single-bit frames
            // below do not contain a byte count.
            doByteLen = toByte(io.module.doCh);

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                // dcomCmd holds the bit command, and dcomRec receives the reply text.
                string dcomCmd = string.Empty;
                string dcomRec = string.Empty;
                // IO_CUMM modules address channels by bank letter: A for 0–7, B for 8–15, C for
                // 16–23 and D for 24–31. The offset inside the bank is one hex digit and the bit
                // is two hex digits. For example, address 1, chIndex 10 and bitValue 1 give
                // "#01B201".
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // Each bank subtracts its base, so chIndex 17 is sent as offset 1 in bank C.
                    // From 32 up, the "SC" form carries the full index in three hex digits, so
                    // chIndex 40 gives "#01SC0281" for address 1 and bit 1.
                    if (chIndex < 8)
                        dcomCmd = string.Format("#{0:X2}A{1:X1}{2:X2}", io.netAddress, chIndex, bitValue);
                    else if (chIndex >= 8 && chIndex < 16)
                        dcomCmd = string.Format("#{0:X2}B{1:X1}{2:X2}", io.netAddress, chIndex - 8, bitValue);
                    else if (chIndex >= 16 && chIndex < 24)
                        dcomCmd = string.Format("#{0:X2}C{1:X1}{2:X2}", io.netAddress, chIndex - 16, bitValue);
                    else if (chIndex >= 24 && chIndex < 32)
                        dcomCmd = string.Format("#{0:X2}D{1:X1}{2:X2}", io.netAddress, chIndex - 24, bitValue);
                    else if (chIndex >= 32)
                        dcomCmd = string.Format("#{0:X2}SC{1:X3}{2:X1}", io.netAddress, chIndex, bitValue);

                }
                else
                {
                    // Slot modules choose by total DI plus DO channels. Up to 16 use
                    // "#AAS{slot}1{ch}0{bit}", and 17 to 32 use "@AAS{slot}SC{ch:X2}0{bit}". Above
                    // 32 in total no branch matches, so dcomCmd keeps its empty value.
                    if ((io.module.diCh + io.module.doCh) <= 16)
                        dcomCmd = string.Format("#{0:X2}S{1:X1}1{2:X1}0{3:X1}", io.netAddress, io.slotLocate, chIndex, bitValue);
                    else if ((io.module.diCh + io.module.doCh) > 16 && (io.module.diCh + io.module.doCh) <= 32)
                        dcomCmd = string.Format("@{0:X2}S{1:X1}SC{2:X2}0{3:X1}", io.netAddress, io.slotLocate, chIndex, bitValue);
                }
                #endregion
                // The chosen command is recorded in p before sending.
                p.cmd = dcomCmd;

                // doDCONCmd sends the bit command. A nonzero return skips reply checking and is
                // passed back as is.
                retVal = IOAPI.doDCONCmd(io, p, ref retx, dcomCmd, ref dcomRec, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = dcomRec;
                    // As in WriteDO, only '>' counts as acceptance of a bit write.
                    if (dcomRec[0] == '>')
                    {
                        retVal = 0;
                    }
                    else
                    {
                        // The watchdog caution is raised only for a rejected reply on this DCON
                        // path.
                        if (io.wdtTimeout)
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        // The rejection code is the same whatever the module's reason, so the
                        // watchdog event is the only hint in that case.
                        retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                }
                // retVal is 0 for an accepted write, CIO_NotSupport for a rejected one, or the
                // transport code.
                return retVal;
            }
            else//Modbus Protocol
            {
                // Function 05 writes one coil at address 00 and the channel index. bitValue 0
                // sends 00 00, and any other value sends FF 00, the ON value for this function.
                // Address 1, channel 3 and on give "01 05 00 03 FF 00".
                if (bitValue == 0)
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 00 " + string.Format("{0:X2}", chIndex) + " 00 00";
                else
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 00 " + string.Format("{0:X2}", chIndex) + " FF 00";

                // The text frame is converted to bytes for the transport.
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The reply buffer is filled by doModbusCmd. This method only keeps it for display
                // in p.rec.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);

                if (retVal == 0)
                {
                    // The watchdog caution is raised on success and on failure when io.wdtTimeout
                    // is set, matching WriteDO's Modbus branch.
                    if (io.wdtTimeout)
                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    // The failure path still copies timing and whatever reply bytes arrived into p
                    // before returning the transport code.
                    if (io.wdtTimeout)
                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// ReadDO 從Host透過CIO裡所定義的通訊參數,向Module詢問現階段的DO值。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="doValue">DO Value。</param>
        ///<param name="doBitArr">[In]Byte Array,依Module型號決定Array大小。</param>
        /// <returns>回傳值</returns>
        public static short ReadDO(CIO io, ref CmdDebug p, ref uint doValue, byte[] doBitArr)
        {
            // retx and respTime are filled by the transport. doByteLen decides how many hex digits
            // or reply bytes make up the DO value.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // toByte gives the number of whole bytes for the DO channels, which sets the parse
            // width: 8 channels give 2 hex digits and 16 give 4.
            doByteLen = toByte(io.module.doCh);
            // toByte already returns 1 for 1 to 7 channels, so this line only turns a count of
            // zero or below into one byte. That keeps at least two hex digits or one reply byte in
            // the parse below.
            if (io.module.doCh < 8) doByteLen = 1;
            // p is marked as a command that needs a response before either branch runs, so the
            // transport sees the flag on both paths.
            p.cmdType = (int)DCONCmdType.Need_Response;
            // doValue is cleared first because the Modbus branch adds bytes into it with +=, and
            // every failure path returns with it still 0.
            doValue = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                // cmd1 holds the query, and ret1 receives either the live reply or the one rebuilt
                // from the offline record.
                string cmd1 = string.Empty;
                string ret1 = string.Empty;

                #region Set command string
                // IO_CUMM module "WDT03" is asked with "$AA6" and answers with '!'. Other IO_CUMM
                // modules use "@AA" and answer with '>'. Slot modules use "$AAS{slot}6" and answer
                // with '!' followed by the address.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM) 
                {
                    ////模組80.1172 WDT功能模組回應值不一致
                    if (io.module.ID == "WDT03") cmd1 = string.Format("${0:X2}6", io.netAddress);
                    else cmd1 = string.Format("@{0:X2}", io.netAddress);
                }
                else
                    cmd1 = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate);
                #endregion

                // The query is stored in p so it shows even when nothing is sent offline.
                p.cmd = cmd1;

                // The OffLineIO record is read when the module sits in a slot (slotLocate >= 0) or
                // the project is offline, unless remote8K is set. Online, the doDCONCmd call below
                // overwrites ret1 and retVal, so the record only decides the result offline.
                if (((io.slotLocate >= 0)||(io.isOffline)) && !io.module.remote8K)
                {
                    #region 從重覆讀取值取出初始值，避免耗時的重覆DIO啟動
                    // len starts at -1 so a lookup that does not set it reads as missing.
                    int len = -1;
                    // GetCmd returns the stored text for this slot and the DO_POWER_ON_VALUE key,
                    // which SetDOPowerON writes. An empty string or a negative len leads to
                    // ConfigFile_GetError.
                    string s1 = OffLineIO.GetCmd(io.slotLocate, "DO_POWER_ON_VALUE", ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // A stored record begins with two characters and ends with a two-digit hex
                        // pair and one more character. s3 is the character that hex pair encodes,
                        // and it becomes the first character of the rebuilt reply.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // s4 drops the first 2 and last 3 characters of the record. A 10-character
                        // record gives the 5 characters at indexes 2 to 6.
                        string s4 = s1.Substring(2, s1.Length - 5);
                        // The rebuilt reply is s3, the address as two hex digits, then s4, the
                        // same shape a live reply from the module would have.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                // Online the module is always queried. Offline no request goes out and respTime
                // stays 0, so p.responseTime reports 0 for a replayed value.
                if (!io.isOffline)
                {
                    // p.cmd is sent, and the live reply replaces any text rebuilt from the record.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                // Parsing happens only when the send, or the offline replay, succeeded. Otherwise
                // the error code is returned with doValue 0 and doBitArr untouched.
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // The reply layout depends on the module family, matching the three commands
                    // chosen above.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        // WDT03 answers the "$AA6" form, so its reply is checked for '!' rather
                        // than '>'.
                        if (io.module.ID == "WDT03")
                        {
                            // For WDT03 the DO value starts at index 1 and is doByteLen*2 hex
                            // digits long.
                            if (ret1[0] == '!')
                            {
                                // Convert.ToUInt32 with base 16 reads the hex digits. On an
                                // 8-channel module "!5A..." gives 0x5A.
                                doValue = Convert.ToUInt32(ret1.Substring(1, doByteLen * 2), 16);
                                retVal = 0;
                            }
                            else return (int)ErrorCode.CIO_NotSupport;
                        }
                        else
                        {
                            // Other IO_CUMM modules answer "@AA" with '>' followed directly by the
                            // value. On 16 channels, ">1234" gives Substring(1, 4) = "1234", which
                            // is 0x1234.
                            if (ret1[0] == '>')
                            {
                                // The digit count follows doByteLen, so a 4-channel module reads 2
                                // digits because of the override above.
                                doValue = Convert.ToUInt32(ret1.Substring(1, doByteLen * 2), 16);
                                retVal = 0;
                            }
                            else return (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    else
                    {
                        // Slot modules reply "!AA" before the data, so the value starts at index
                        // 3. On 8 channels "!01A5" gives 0xA5.
                        if (ret1[0] == '!')
                        {
                            // Here the value digits start after the two address digits, unlike the
                            // IO_CUMM form.
                            doValue = Convert.ToUInt32(ret1.Substring(3, doByteLen * 2), 16);
                            retVal = 0;
                        }
                        else return (int)ErrorCode.CIO_NotSupport;
                    }
                    //轉換值到byteArr
                    Protocol.toBinary(doValue, io.module.doCh, doBitArr);
                }

                // retVal is 0 after a parsed reply, or the transport or ConfigFile_GetError code
                // when nothing was parsed.
                return retVal;
            }
            else //Modbus Protocol
            {
                // Function 01 reads doCh coils from coil 0. The count goes in one byte after a
                // fixed 00, so up to 255 channels fit the two digits.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 00 00 " + string.Format("{0:X2}", io.module.doCh);
                // The request text becomes the byte frame for the transport.
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // On success respArr holds the read reply, and retx holds its length.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // respArr[3] is the first data byte, after the address, function code and byte
                    // count of a read reply. Coil bytes arrive low byte first, so 12 channels with
                    // data bytes 34 02 give doValue 0x0234.
                    for (short i = 0; i < doByteLen; i++)
                        doValue += (uint)respArr[3 + i] << (i * 8);
                    // The assembled value is passed to Protocol.toBinary with the channel count to
                    // fill the caller's doBitArr.
                    Protocol.toBinary(doValue, io.module.doCh, doBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// SetDOPowerON 從Host透過CIO裡所定義的通訊參數,設定Module DO通道的"Power On Status"。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="poweron">value。從Config可看到關於Channel參數/e.g.:"PowerOnBit"</param>
        /// <returns>回傳值</returns>
        public static short SetDOPowerON(CIO io, ref CmdDebug p, uint poweron)
        {
            // retx and respTime are filled by the transport. doByteLen is used only by the Modbus
            // branch to split poweron into bytes.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // 16 channels give two value bytes, and 5 to 8 channels give one.
            doByteLen = toByte(io.module.doCh);

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                // cmd1 holds the DCON command, and ret1 receives the reply, or the last SetCmd
                // result when offline.
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // "~AA5P" (or "~AAS{slot}5P" for slot modules) carries no value. poweron reaches
                // only the OffLineIO records written below.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    cmd1 = string.Format("~{0:X2}5P", io.netAddress);
                }
                else
                {
                    cmd1 = string.Format("~{0:X2}S{1}5P", io.netAddress, io.slotLocate);
                }
                #endregion
                // The command is recorded in p before any records are written or anything is sent.
                p.cmd = cmd1;

                // Records are written for slot modules and for offline projects, unless remote8K
                // is set. This is the same condition under which GetDOPowerON and ReadDO read them
                // back.
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    //從config取出命令格式
                    int len = -1;
                    // s3 is the text stored under COMPARE_DO_POWER, and s4 the text stored under
                    // the other two keys. They differ only for the byte-swapped modules below.
                    string s3 = string.Empty;
                    string s4 = string.Empty;
                    // s3 and s4 hold poweron in hex at the width for the channel count, using the
                    // same widths as WriteDO: one digit up to 4 channels, two up to 8, four up to
                    // 16, six up to 24 and eight above.
                    if (io.module.doCh <= 4)
                    {
                        s3 = string.Format("{0:X1}", poweron);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 4 && io.module.doCh <= 8)
                    {
                        // 5 to 8 channels use two hex digits, so poweron 0x0F gives "0F".
                        s3 = string.Format("{0:X2}", poweron);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                    {
                        // For "87057", "87061" and "87037" with 9 to 16 channels, s3 stores the
                        // low byte first while s4 keeps normal order, so poweron 0x1234 gives s3
                        // "3412" and s4 "1234". Offline, GetDOPowerON reads COMPARE_DO_POWER with
                        // version 0 and swaps the bytes back.
                        if ((io.module.ID == "87057") || (io.module.ID == "87061") || (io.module.ID == "87037"))
                            s3 = string.Format("{0:X2}{1:X2}", poweron & 0xFF, (poweron >> 8) & 0xFF);
                        else
                            s3 = string.Format("{0:X4}", poweron);
                        // s4 always keeps the high byte first, so DO_POWER_ON_VALUE replays in the
                        // order ReadDO parses.
                        s4 = string.Format("{0:X4}", poweron);
                    }
                    else if (io.module.doCh > 16 && io.module.doCh <= 24)
                    {
                        // 17 to 24 channels use six digits for both texts.
                        s3 = string.Format("{0:X6}", poweron);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 24)
                    {
                        // Above 24 channels the full eight-digit value is used.
                        s3 = string.Format("{0:X8}", poweron);
                        s4 = s3;
                    }

                    // Up to 4 channels, COMPARE_DO_POWER stores "0", the digit and "00", so
                    // poweron 5 gives "0500". Wider modules store s3 as is. Each SetCmd call
                    // passes the record's leading character as a two-digit hex code.
                    if (io.module.doCh <= 4)
                    {
                        // SetCmd receives the io object, address, slot, the shared len, the
                        // leading character code, the key and the payload text.
                        ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_POWER", ("0" + s3) + "00");
                    }
                    else
                    {
                        // For more than 4 channels the payload is s3 with no padding.
                        ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_POWER", s3);
                    }
                    // SET_DO_POWER_ON_VALUE_EEP stores "6P" followed by s4, with '~' as the
                    // leading character.
                    ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
    string.Format("{0:X2}", Convert.ToByte('~')), "SET_DO_POWER_ON_VALUE_EEP", "6P" + s4);
                    // DO_POWER_ON_VALUE stores s4 with '@'. This is the record ReadDO replays
                    // offline, and SetDOPowerON is the method in this class that writes it.
                    ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte('@')), "DO_POWER_ON_VALUE", s4);
                    // len is passed by reference to all three SetCmd calls, so its value after the
                    // last call decides between ConfigFile_GetError and 0.
                    if (len < 0)
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                        retVal = 0;
                    #endregion
                }
                // Online the "~AA5P" command is always sent, and its result replaces the
                // record-writing result in retVal.
                if (!io.isOffline)
                {
                    // p.cmd, not a value string, is what goes to the module.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only '!' counts as acceptance of this "~" command.
                    if (ret1.Substring(0, 1) == "!")
                    {
                        return 0;
                    }
                    else
                    {
                        return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                else
                {
                    // A transport error or ConfigFile_GetError is returned without touching p.rec.
                    return retVal;
                }
            }
            else//Modbus Protocol
            {
                // The value bytes are joined with spaces, low byte first, with no trailing space
                // after the last one.
                string cmd1 = string.Empty;
                for (int i = 0; i < doByteLen; i++)
                {
                    // The last byte is formatted without a trailing space so that the finished
                    // frame has no dangling separator.
                    if (i == (doByteLen - 1))
                        cmd1 += string.Format("{0:X2}", (poweron >> (8 * i)) & 0x000000FF);
                    else
                        cmd1 += string.Format("{0:X2} ", (poweron >> (8 * i)) & 0x000000FF);
                }

                // Function code 46 with sub-code 27 takes the value bytes directly, with no
                // address or count fields. Address 1, 16 channels and poweron 0x1234 give "01 46
                // 27 34 12".
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 27 " + cmd1;
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The frame is sent, and the reply is kept only for p.rec.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);

                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }

        }

        /// <summary>
        /// GetDOPowerON 從Host透過CIO裡所定義的通訊參數,詢問Module DO通道的"Power On Status"。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="poweron">value。從Config可看到關於Channel參數/e.g.:"PowerOnBit"</param>
        ///<param name="bitArr">[In]Byte Array,依Module型號決定Array大小。</param>
        /// <returns>回傳值</returns>
        public static short GetDOPowerON(CIO io, ref CmdDebug p, ref uint poweron, byte[] bitArr)
        {
            // retx and respTime are filled by the transport. doByteLen sets how many hex digits or
            // reply bytes hold the value.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // firmware and diReverseFlag are used only for the three module IDs in the 9 to 16
            // channel branch, to pick the byte order of the reply.
            string firmware = string.Empty; short diReverseFlag = 0;
            // toByte gives the byte count, so 16 channels give 2 bytes, or 4 hex digits.
            doByteLen = toByte(io.module.doCh);
            // As in ReadDO, this only changes a zero channel count, so the parse reads at least
            // one byte.
            if (io.module.doCh < 8) doByteLen = 1;
            // poweron is cleared because the Modbus branch adds into it, and the failure paths
            // return it as 0.
            poweron = 0;
            p.cmdType = (int)DCONCmdType.Need_Response;
            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // IO_CUMM modules use "~AA4P", and slot modules add "S{slot}" after the address.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    cmd1 = string.Format("~{0:X2}4P", io.netAddress);
                }
                else
                {
                    cmd1 = string.Format("~{0:X2}S{1}4P", io.netAddress, io.slotLocate);
                }
                #endregion

                // The query is recorded before the offline record is read.
                p.cmd = cmd1;
                // The COMPARE_DO_POWER record is read under the same condition that SetDOPowerON
                // uses to write it.
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 從重覆讀取值取出初始值，避免耗時的重覆DIO啟動
                    int len = -1;
                    // This reads back the text SetDOPowerON stored, which may be byte-swapped for
                    // the three special module IDs.
                    string s1 = OffLineIO.GetCmd(io.slotLocate, "COMPARE_DO_POWER", ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // s3 and s4 split the record in the same way as in ReadDO: s4 drops the
                        // first 2 and last 3 characters.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        string s4 = s1.Substring(2, s1.Length - 5);
                        // The reply is rebuilt with a fixed '!' before the address and s4, so an
                        // offline record passes the '!' check below.
                        ret1 = string.Format("{0}{1:X2}{2}", '!', io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                // Online the module is always queried, and its reply replaces the rebuilt one.
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                // ErrorCode.Normal marks a successful send or replay here. Other codes are
                // returned unchanged.
                if (retVal == (int)ErrorCode.Normal)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only a reply starting with '!' is parsed. Any other reply gives
                    // CIO_NotSupport.
                    if (ret1.Substring(0, 1) == "!")
                    {
                        // 1 or 2 channels take one hex digit, the one after "!AA0". From 3 to 8
                        // channels, and above 16, the last branch reads doByteLen bytes.
                        if (io.module.doCh <= 2)
                        {
                            // Example: reply "!0103" on a 2-channel module gives Substring(4, 1) =
                            // "3", which is poweron 3.
                            poweron = Convert.ToUInt32(ret1.Substring(4, 1), 16);
                        }
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        {
                            // Only these three IDs get the firmware check. Other 9 to 16 channel
                            // modules read four digits straight.
                            if ((io.module.ID == "87057") || (io.module.ID == "87061") || (io.module.ID == "87037"))
                                #region 模組韌體1.0與2.0版本回應值不一致
                            {
                                // version starts at 0, which selects the swapped byte order below.
                                uint version = 0;
                                // Offline no firmware can be asked, so version stays 0 and the
                                // swapped order is used, which matches how SetDOPowerON stored
                                // these IDs.
                                if (io.isOffline)
                                    {
                                        //使用離線資料
                                        version = 0;
                                    }
                                    else
                                    {
                                        // GetFirmware fills firmware with the module's version
                                        // text through its own request.
                                        Protocol.GetFirmware(io, ref firmware);
                                        // Two dot-separated parts are each read as hex and added
                                        // together. A single part is read as a decimal number, and
                                        // any other part count leaves version at 0.
                                        string[] firmwareParts = firmware.Split('.');
                                        version = 0;
                                        if (firmwareParts.Length == 2)
                                            version = Convert.ToUInt32(firmwareParts[0], 16) + Convert.ToUInt32(firmwareParts[1], 16);
                                        else if (firmwareParts.Length == 1)
                                            version = Convert.ToUInt32(firmware);
                                    }
                                    // At or above 41472 the byte order depends on the DI reverse
                                    // flag. Below it, the bytes are always swapped.
                                    if (version >= 41472)
                                    {
                                        #region DI反相旗標
                                        // A separate CmdDebug is used, so the extra request does
                                        // not overwrite the caller's p.cmd and p.rec.
                                        CmdDebug p2 = new CmdDebug("GetDIReverseFlag");
                                        // The return code is ignored. If the query fails,
                                        // diReverseFlag keeps its 0, and the straight order is
                                        // used.
                                        GetDIReverseFlag(io, ref p2, ref diReverseFlag);
                                        // When the bit with value 4 is set, the two bytes are
                                        // swapped. "!013412" gives "12" + "34", which is 0x1234.
                                        if ((diReverseFlag & 4) == 4)
                                        {

                                            poweron = Convert.ToUInt32(ret1.Substring(5, 2) + ret1.Substring(3, 2), 16);
                                        }
                                        else
                                        {
                                            // Without that bit the four digits are read in order,
                                            // so the same reply gives 0x3412.
                                            poweron = Convert.ToUInt32(ret1.Substring(3, 4), 16);
                                        }
                                        #endregion
                                    }
                                    else//其他版本
                                    {
                                        // Firmware below the threshold, and offline use, always
                                        // swap the two reply bytes.
                                        poweron = Convert.ToUInt32(ret1.Substring(5, 2) + ret1.Substring(3, 2), 16);
                                    }
                                #endregion
                            }
                            else
                            {
                                // Other 9 to 16 channel modules read four hex digits straight from
                                // index 3.
                                poweron = Convert.ToUInt32(ret1.Substring(3, 4), 16);
                            }
                        }
                        else
                        {
                            // From 3 to 8 and above 16 channels, doByteLen*2 digits are read from
                            // index 3. 24 channels read 6 digits.
                            poweron = Convert.ToUInt32(ret1.Substring(3, doByteLen * 2), 16);
                        }
                        //轉換值到byteArr
                        Protocol.toBinary(poweron, io.module.doCh, bitArr);
                        // Success returns Normal after poweron and bitArr are set.
                        return (int)ErrorCode.Normal;
                    }
                    else
                    {
                        return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                else
                {
                    return retVal;
                }
            }
            else//Modbus Protocol
            {
                // Function 46 with sub-code 28 has no data bytes. The reply carries the power-on
                // bytes from respArr[3].
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 28";
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // respArr is filled with the reply, and retx with its length.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Bytes are added low byte first: 16 channels with data 34 12 give 0x1234.
                    for (short i = 0; i < doByteLen; i++)
                        poweron += (uint)respArr[3 + i] << (i * 8);
                    // bitArr is filled from the value with the DO channel count.
                    Protocol.toBinary(poweron, io.module.doCh, bitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }

        }

        /// <summary>
        /// SetSafeValue 從Host透過CIO裡所定義的通訊參數,設定Module DO通道的"Safe Value"。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="safe">value。從Config可看到關於Channel參數/e.g.:"SafeBit"</param>
        /// <returns>回傳值</returns>
        public static short SetSafeValue(CIO io, ref CmdDebug p, uint safe)
        {
            // retx and respTime come back from the transport. doByteLen is used by the Modbus
            // branch for the byte count and value bytes.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // 16 channels give 2 bytes, and 8 channels give 1.
            doByteLen = toByte(io.module.doCh);
            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // "~AA5S" (or "~AAS{slot}5S") carries no value. safe reaches only the OffLineIO
                // records written below.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    cmd1 = string.Format("~{0:X2}5S", io.netAddress);
                }
                else
                {
                    cmd1 = string.Format("~{0:X2}S{1}5S", io.netAddress, io.slotLocate);
                }
                #endregion
                // The command is recorded before the records are written.
                p.cmd = cmd1;

                // Records are written for slot modules and offline projects unless remote8K is
                // set, the same condition GetDOSafeValue uses to read them.
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    //從config取出命令格式
                    int len = -1;
                    // s3 is the text stored under COMPARE_DO_SAFE_VALUE, and s4 the text for the
                    // other two keys.
                    string s3 = string.Empty;
                    string s4 = string.Empty;
                    // Widths follow the DO channel count exactly as in SetDOPowerON: one, two,
                    // four, six or eight hex digits.
                    if (io.module.doCh <= 4)
                    {
                        s3 = string.Format("{0:X1}", safe);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 4 && io.module.doCh <= 8)
                    {
                        s3 = string.Format("{0:X2}", safe);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                    {
                        // The three listed module IDs store the low byte first in s3 for 9 to 16
                        // channels, so safe 0x00FF gives s3 "FF00" and s4 "00FF". GetDOSafeValue
                        // swaps it back offline.
                        if ((io.module.ID == "87057") || (io.module.ID == "87061") || (io.module.ID == "87037"))
                            s3 = string.Format("{0:X2}{1:X2}", safe & 0xFF, (safe >> 8) & 0xFF);
                        else
                            s3 = string.Format("{0:X4}", safe);
                        // s4 keeps normal byte order for the EEPROM and DO_SAFE_VALUE records.
                        s4 = string.Format("{0:X4}", safe);
                    }
                    else if (io.module.doCh > 16 && io.module.doCh <= 24)
                    {
                        // 17 to 24 channels use six digits.
                        s3 = string.Format("{0:X6}", safe);
                        s4 = s3;
                    }
                    else if (io.module.doCh > 24)
                    {
                        // More than 24 channels use eight digits.
                        s3 = string.Format("{0:X8}", safe);
                        s4 = s3;
                    }
                    // Up to 4 channels the compare record is padded as "0" + digit + "00", so safe
                    // 3 gives "0300".
                    if (io.module.doCh <= 4)
                    {
                        ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                         string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_SAFE_VALUE", "0" + s3 + "00");
                    }
                    else
                        ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                         string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_SAFE_VALUE", s3);
                    // SET_DO_SAFE_VALUE_EEP stores "6S" followed by s4 with '~' as the leading
                    // character, and DO_SAFE_VALUE stores s4 with '@'.
                    ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte('~')), "SET_DO_SAFE_VALUE_EEP", "6S" + s4);
                    ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte('@')), "DO_SAFE_VALUE", s4);
                    // len is shared by all three SetCmd calls, so its value after the last call
                    // decides the error.
                    if (len < 0)
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                        retVal = 0;
                    #endregion
                }
                // Online the "~AA5S" command is always sent, and its result replaces retVal.
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only '!' counts as acceptance. Any other reply becomes CIO_NotSupport.
                    if (ret1.Substring(0, 1) == "!")
                    {
                        return 0;
                    }
                    else
                    {
                        return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                else
                {
                    // A transport error or ConfigFile_GetError is returned as is.
                    return retVal;
                }
            }
            else//Modbus Protocol
            {
                // func fills the function-code position: 15 is 0x0F, write multiple coils. addr
                // 0x80 is split into its high and low bytes as the starting coil.
                Int16 func = 15; UInt16 addr = 0x80;
                string cmd1 = string.Empty;
                // Value bytes are built low byte first, space-separated, with no trailing space.
                for (int i = 0; i < doByteLen; i++)
                {
                    if (i == (doByteLen - 1))
                        cmd1 += string.Format("{0:X2}", (safe >> (8 * i)) & 0x000000FF);
                    else
                        cmd1 += string.Format("{0:X2} ", (safe >> (8 * i)) & 0x000000FF);
                }

                // Address 1, 16 channels and safe 0x00FF give "01 0F 00 80 00 10 02 FF 00": the
                // starting coil, the coil count doCh, the byte count doByteLen, then the bytes.
                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2} {5:X2} {6}", io.netAddress, func, addr / 256, addr % 256, io.module.doCh, doByteLen, cmd1);
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The frame is sent, and the reply is kept for p.rec only.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);

                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// GetDOSafeValue 從Host透過CIO裡所定義的通訊參數,詢問目前Module DO通道的"Safe Value"。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="safeValue">value。從Config可看到關於Channel參數/e.g.:"SafeBit"</param>
        ///<param name="bitArr">[In]Byte Array,依Module型號決定Array大小。</param>
        /// <returns>回傳值</returns>
        public static short GetDOSafeValue(CIO io, ref CmdDebug p, ref uint safeValue, byte[] bitArr)
        {
            // retx and respTime come from the transport. doByteLen sets the parse width of the
            // safe value.
            short retx = 0;
            short respTime = 0;
            short doByteLen = 0;
            short retVal = 0;
            // firmware and diReverseFlag serve only the firmware-dependent byte order for the
            // three listed IDs.
            string firmware = string.Empty; short diReverseFlag = 0;
            doByteLen = toByte(io.module.doCh);
            // As in ReadDO, this only changes a zero channel count to one byte.
            if (io.module.doCh < 8) doByteLen = 1;
            // safeValue is cleared because the Modbus branch accumulates into it and failure paths
            // return it untouched.
            safeValue = 0;
            // p is marked as needing a response before either branch.
            p.cmdType = (int)DCONCmdType.Need_Response;
            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // IO_CUMM modules use "~AA4S", and slot modules add "S{slot}".
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    cmd1 = string.Format("~{0:X2}4S", io.netAddress);
                }
                else
                {
                    cmd1 = string.Format("~{0:X2}S{1}4S", io.netAddress, io.slotLocate);
                }
                #endregion
                p.cmd = cmd1;

                // The COMPARE_DO_SAFE_VALUE record is read under the same condition that
                // SetSafeValue writes it.
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 從重覆讀取值取出初始值，避免耗時的重覆DIO啟動
                    int len = -1;
                    // This is the record that may hold byte-swapped text for the three special
                    // IDs.
                    string s1 = OffLineIO.GetCmd(io.slotLocate, "COMPARE_DO_SAFE_VALUE", ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // The record is split as in the other readers, with s4 dropping the first
                        // 2 and last 3 characters.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        string s4 = s1.Substring(2, s1.Length - 5);
                        // The rebuilt reply uses a fixed '!' so an offline replay passes the check
                        // below.
                        ret1 = string.Format("{0}{1:X2}{2}", '!', io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                // Online the module is always queried, and its reply replaces the rebuilt one.
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only a '!' reply is parsed. Any other reply gives CIO_NotSupport.
                    if (ret1.Substring(0, 1) == "!")
                    {
                        // 1 or 2 channels take the single digit at index 4, the one after "!AA"
                        // and a leading 0, so "!0102" gives 2.
                        if (io.module.doCh <= 2)
                        {
                            safeValue = Convert.ToUInt32(ret1.Substring(4, 1), 16);
                        }
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        {
                            // This straight read is the starting value, and the three listed IDs
                            // replace it below.
                            safeValue = Convert.ToUInt32(ret1.Substring(3, 4), 16);
                            if ((io.module.ID == "87057") || (io.module.ID == "87061") || (io.module.ID == "87037"))
                                #region 模組韌體1.0與2.0版本回應值不一致
                            {
                                uint version = 0;
                                // Offline the version stays 0, so the swapped order is used.
                                if (io.isOffline)
                                    {
                                        //使用離線資料
                                        version = 0;
                                    }
                                    else
                                    {
                                        // The firmware text comes from a separate request through
                                        // Protocol.GetFirmware.
                                        Protocol.GetFirmware(io, ref firmware);
                                        string[] firmwareParts = firmware.Split('.');
                                        version = 0;
                                        // Two parts are read as hex and summed, one part is read
                                        // as decimal, and other part counts leave 0.
                                        if (firmwareParts.Length == 2)
                                            version = Convert.ToUInt32(firmwareParts[0], 16) + Convert.ToUInt32(firmwareParts[1], 16);
                                        else if (firmwareParts.Length == 1)
                                            version = Convert.ToUInt32(firmware);
                                    }
                                    // At or above 41472 the DI reverse flag decides the order.
                                    // Below it, the bytes are always swapped.
                                    if (version >= 41472)
                                    {
                                        #region DI反相旗標
                                        CmdDebug p2 = new CmdDebug("GetDIReverseFlag");
                                        // The result code is ignored. A failed query leaves
                                        // diReverseFlag 0 and selects the straight order.
                                        GetDIReverseFlag(io, ref p2, ref diReverseFlag);
                                        // With the bit of value 4 set, "!01FF00" gives "00" +
                                        // "FF", which is 0x00FF.
                                        if ((diReverseFlag & 4) == 4)
                                        {
                                            safeValue = Convert.ToUInt32(ret1.Substring(5, 2) + ret1.Substring(3, 2), 16);
                                        }
                                        else
                                        {
                                            safeValue = Convert.ToUInt32(ret1.Substring(3, 4), 16);
                                        }
                                        #endregion
                                    }
                                    else//其他版本
                                    {
                                        safeValue = Convert.ToUInt32(ret1.Substring(5, 2) + ret1.Substring(3, 2), 16);
                                    }
                                #endregion
                            }
                            else
                            {
                                // Other 9 to 16 channel modules read doByteLen*2 digits from index
                                // 3, which is 4 digits here.
                                safeValue = Convert.ToUInt32(ret1.Substring(3, doByteLen * 2), 16);
                            }
                        }
                        else
                        {
                            // 3 to 8 and more than 16 channels read doByteLen*2 digits from index
                            // 3.
                            safeValue = Convert.ToUInt32(ret1.Substring(3, doByteLen * 2), 16);
                        }

                        //轉換值到byteArr
                        Protocol.toBinary(safeValue, io.module.doCh, bitArr);
                        return 0;
                    }
                    else
                    {
                        return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                else
                {
                    return retVal;
                }
            }
            else//Modbus Protocol
            {
                // Function 01 reads doCh coils from coil 0x0080, the block SetSafeValue writes
                // with function 0F.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 80 00 " + string.Format("{0:X2}", io.module.doCh);
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Coil bytes are added low byte first from respArr[3].
                    for (short i = 0; i < doByteLen; i++)
                        safeValue += (uint)respArr[3 + i] << (i * 8);
                    Protocol.toBinary(safeValue, io.module.doCh, bitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// ReadDI 從Host透過CIO裡所定義的通訊參數,從Module詢問目前的DI Value。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="diValue">DI value。</param>
        /// <param name="diBitArr">[In]Byte Array,依Module型號決定Array大小。</param>
        /// <returns>回傳值</returns>
        public static short ReadDI(CIO io, ref CmdDebug p, ref uint diValue, byte[] diBitArr)
        {
            // retx and respTime come from the transport. The byte lengths set where the DI digits
            // sit in the reply.
            short retx = 0;
            short respTime = 0;
            short diByteLen = 0;
            short doByteLen = 0;
            short retVal = 0;
            p.cmdType = (int)DCONCmdType.Need_Response;
            // Replies to these queries carry the DO bytes before the DI bytes, so the DO byte
            // count is needed to skip them.
            doByteLen = toByte(io.module.doCh);
            // toByte already returns 1 for 1 to 7 channels. A count of 0 stays 0 bytes, so a
            // module without outputs has no DO digits skipped.
            if (io.module.doCh > 0 && io.module.doCh < 8) doByteLen = 1;
            // The DI byte count sets how many hex digits or reply bytes form diValue.
            diByteLen = toByte(io.module.diCh);
            // The same guard keeps a module with no inputs at 0 DI bytes.
            if (io.module.diCh > 0 && io.module.diCh < 8) diByteLen = 1;
            // diValue is cleared because the Modbus loop adds into it.
            diValue = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                // cmd1 holds the query, and ret1 receives the reply text.
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                #region Set command string
                // IO_CUMM choices: "WDT03" uses "$AA6". "87026P", any ID containing "026", and
                // "LC504" use "@AADI". Other IO_CUMM modules use "@AA". Slot modules use
                // "$AAS{slot}6".
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    ////模組80.1172 WDT功能模組回應值不一致
                    if (io.module.ID == "WDT03") cmd1 = string.Format("${0:X2}6", io.netAddress);//87.2076版本開始指令為$AA6
                    else if (io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0 || io.module.ID == "LC504") cmd1 = string.Format("@{0:X2}DI", io.netAddress);//87.1203版本開始指令為@AADI
                    else cmd1 = string.Format("@{0:X2}", io.netAddress);
                }
                else
                    cmd1 = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate);
                #endregion
                // The query is recorded before the offline check.
                p.cmd = cmd1;
                // Offline the method returns 0 with diValue 0 and sends nothing. diBitArr stays as
                // the caller passed it, since toBinary runs only in the online block.
                if (io.isOffline)//使用離線資料
                {
                    retVal = 0;
                    diValue = 0;
                }
                if (!io.isOffline)
                {
                    // The live query result becomes retVal.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // The reply layout depends on which command was sent above.
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // WDT03 replies with '!' and the DO digits starting at index 1, so the
                            // DI digits start after them.
                            if (io.module.ID == "WDT03")
                            {
                                if (ret1[0] == '!')
                                {
                                    // With 8 DO and 8 DI channels the DI value is the 2 digits at
                                    // index 3.
                                    diValue = Convert.ToUInt32(ret1.Substring(1 + (doByteLen * 2), diByteLen * 2), 16);
                                    retVal = 0;
                                }
                                else return (int)ErrorCode.CIO_NotSupport;
                            }                                                                                       
                            else if (io.module.ID == "87026P")//采集卡提前檢查回應格式
                            {
                                if (ret1[0] == '!')
                                {
                                    diValue = Convert.ToUInt32(ret1.Substring(5, 2), 16);
                                    retVal = 0;
                                }
                                else return (int)ErrorCode.CIO_NotSupport;
                            }
                            else
                            {
                                // Other IO_CUMM replies start with '>'. With 8 DO and 8 DI
                                // channels, ">A53C" gives Substring(3, 2) = "3C", which is 0x3C.
                                if (ret1[0] == '>')
                                {
                                    diValue = Convert.ToUInt32(ret1.Substring(1 + (doByteLen * 2), diByteLen * 2), 16);
                                    retVal = 0;
                                }
                                else return (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        else
                        {
                            // Slot modules skip "!AA" and the DO digits. With 0 DO and 16 DI
                            // channels, the value is the 4 digits at index 3.
                            if (ret1[0] == '!')
                            {
                                diValue = Convert.ToUInt32(ret1.Substring(3 + (doByteLen * 2), diByteLen * 2), 16);
                                retVal = 0;
                            }
                            else return (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    //轉換值到byteArr
                    Protocol.toBinary(diValue, io.module.diCh, diBitArr);
                }

                // retVal is 0 offline or after a parsed reply. Otherwise it is the transport code.
                return retVal;
            }
            else//Modbus Protocol
            {
                // Function 02 reads diCh discrete inputs. IDs containing a lower-case "t", or
                // equal to "7024R", start at 0x0020, and the others start at 0.
                if (io.module.ID.IndexOf("t") >= 0 || io.module.ID == "7024R")
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 02 00 20 00 " + string.Format("{0:X2}", io.module.diCh);
                else
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 02 00 00 00 " + string.Format("{0:X2}", io.module.diCh);

                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The reply's data bytes follow the address, function code and byte count.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Input bytes are added low byte first: data 3C 01 on 9 to 16 channels gives
                    // 0x013C.
                    for (short i = 0; i < diByteLen; i++)
                        diValue += (uint)respArr[3 + i] << (i * 8);
                    // diBitArr is filled from diValue with the DI channel count.
                    Protocol.toBinary(diValue, io.module.diCh, diBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// ReadDICnt 從Host透過CIO裡所定義的通訊參數,詢問Module DI_CNT Counts。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="chIndex">DI Channel Index(0~n)。</param>
        /// <param name="diCnt">DI_CNT值。</param>
        /// <returns>回傳值</returns>
        public static short ReadDICnt(CIO io, ref CmdDebug p, int chIndex, ref uint diCnt)
        {
            // retx and respTime come from the transport. diCnt is the counter result.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before either branch.
            p.cmdType = (int)DCONCmdType.Need_Response;
            // diCnt is cleared so that failure paths return 0.
            diCnt = 0;
            

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                #region Set command string

                // The DCON command depends on module family, DI count and whether the module has
                // analog inputs.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    if (io.module.diCh <= 16)
                    {
                        // IO_CUMM modules with analog inputs use the "RE" forms. Modules without
                        // them use "#AA" plus the channel.
                        if (io.module.aiCh > 0)
                        {
                            // "87016", "87026P", IDs containing "026" or "002", and "tAD4P2C2"
                            // take a per-channel "@AAREC{ch}". Other analog modules send "@AARE"
                            // with no channel.
                            if (io.module.ID == "87016" || io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                                cmd1 = string.Format("@{0:X2}REC{1:X1}", io.netAddress, chIndex);
                            else
                                cmd1 = string.Format("@{0:X2}RE", io.netAddress);
                        }
                        else
                            cmd1 = string.Format("#{0:X2}{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        // More than 16 DI channels format the channel in two hex digits, so
                        // channel 18 gives "#0112".
                        cmd1 = string.Format("#{0:X2}{1:X2}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    // Slot modules use "#AAS{slot}C" with one hex digit for the channel up to 16
                    // DI channels, and two above that.
                    if (io.module.diCh <= 16)
                    {
                        cmd1 = string.Format("#{0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        cmd1 = string.Format("#{0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }
                #endregion
                // The query is recorded before the offline check.
                p.cmd = cmd1;
                // Offline the count is reported as 0 with success, and no request is sent.
                if (io.isOffline)//使用離線資料
                {
                    diCnt = 0;
                    retVal = 0;
                }
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its code becomes retVal.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == (int)ErrorCode.Normal)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // Only '!' replies are parsed. Any other reply returns CIO_NotSupport at
                        // once.
                        if (ret1[0] == '!')
                        {
                            // "87026P" and IDs containing "2026" carry a 32-bit count as eight hex
                            // digits after "!AA".
                            if (io.module.ID == "87026P" || io.module.ID.IndexOf("2026") >= 0)//2026 diCnt為uint32
                            {
                                // "!0100000100" gives 0x00000100, which is 256.
                                diCnt = Convert.ToUInt32(ret1.Substring(3, 8),16);
                            }
                            else
                            {
                                // Other modules carry five decimal digits after "!AA", parsed
                                // without base 16, so "!0100123" gives 123.
                                diCnt = Convert.ToUInt32(ret1.Substring(3, 5));
                            }
                            retVal = 0;
                        }
                        else return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                return retVal;
            }
            else//Modbus Protocol
            {
                // func is the function code: 3 reads holding registers and 4 reads input registers.
                Int16 func = 3; UInt16 addr = 0;
                // Analog modules other than "Z2026" read holding registers. "7002" uses 0x0060
                // plus the channel, "tAD4P2C2" uses 0x0080 plus the channel, and other analog
                // modules use 0x0060 whatever the channel.
                if (io.module.aiCh > 0 && io.module.ID != "Z2026")
                {
                    #region AI模組(z7002在AI誤判為2026，所以採用7002格式)
                    func = 3;
                    if (io.module.ID == "7002")
                        addr = (ushort)(0x60 + chIndex);
                    else if (io.module.ID == "tAD4P2C2")
                        addr = (ushort)(0x80 + chIndex);
                    else
                        addr = 0x60;

                    // One register is read, and its address is split into high and low bytes.
                    // Channel 2 on "7002" gives "01 03 00 62 00 01" for address 1.
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, func, addr / 256, addr % 256);
                    #endregion
                }
                else if (io.module.ID == "Z2026" || io.module.ID == "7024R" || io.module.ID == "ZT-2026" || io.module.ID == "7026")
                {
                    #region 26系列模組
                    // The 26 series also reads holding registers.
                    func = 3;
                    // IDs containing "26" keep two registers per counter from 128, so channel 3
                    // gives 134, that is 0x86. "7024R" uses 128 plus the channel.
                    if (io.module.ID.IndexOf("26") >= 0)
                        addr = (ushort)((chIndex * 2) + 128);
                    else
                        addr = (ushort)(chIndex + 128);

                    // Two registers are read here, to carry a 32-bit count.
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 02", io.netAddress, func, addr / 256, addr % 256);
                    #endregion
                }
                else
                {
                    #region 數位模組
                    // Other digital modules read one input register (function 4) at the channel
                    // index.
                    func = 4;
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, func, chIndex);
                    #endregion
                }

                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // respArr receives the reply, and its data starts at index 3.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // For IDs containing "26" the first register is the low word and the second
                    // the high word, so bytes 00 05 00 01 give 5 + 65536 = 65541. Other modules
                    // read one big-endian register from respArr[3] and respArr[4].
                    if (io.module.ID.IndexOf("26") >= 0)
                        diCnt = (UInt32)(((respArr[3] * 256 + respArr[4]) + (respArr[5] * 256 * 256 * 256) + (respArr[6] * 256 * 256)));
                    else
                        diCnt = (UInt32)(((respArr[4]) + (respArr[3] << 8)));
                    // Timing and reply are copied into p after the count is decoded.
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
                #endregion
            }
        }

        /// <summary>
        /// ClearDICnt 從Host透過CIO裡所定義的通訊參數,清除Module DI_CNT Counts。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="chIndex">DI Channel Index(0~n)。</param>
        /// <returns>回傳值</returns>
        public static short ClearDICnt(CIO io, ref CmdDebug p, int chIndex)
        {
            // retx and respTime come from the transport. There is no output value, only a result
            // code.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // The clear command mirrors the ReadDICnt selection, using "CE" forms and "$"
                // instead of "#".
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    if (io.module.diCh <= 16)
                    {
                        if (io.module.aiCh > 0)
                        {
                            // The same analog module list as ReadDICnt takes a per-channel
                            // "@AACEC{ch}". Other analog modules send "@AACE" with no channel.
                            if (io.module.ID == "87026P" || io.module.ID == "87016" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                            {
                                cmd1 = string.Format("@{0:X2}CEC{1:X1}", io.netAddress, chIndex);
                            }
                            else
                            {
                                cmd1 = string.Format("@{0:X2}CE", io.netAddress);
                            }
                        }
                        else cmd1 = string.Format("${0:X2}C{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        // More than 16 DI channels use two hex digits for the channel.
                        cmd1 = string.Format("${0:X2}C{1:X2}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    // Slot modules use "$AAS{slot}C" plus the channel, one or two hex digits by DI
                    // count.
                    if (io.module.diCh <= 16)
                    {
                        cmd1 = string.Format("${0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        cmd1 = string.Format("${0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }
                #endregion
                // The command is recorded before the offline check.
                p.cmd = cmd1;

                // Offline the clear counts as done and nothing is sent.
                if (io.isOffline)//使用離線資料
                    retVal = 0;
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // An empty block accepts '!'. Any other first character turns retVal into
                        // CIO_NotSupport.
                        if (ret1[0] == '!')
                        {
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                }
                // retVal is 0, CIO_NotSupport or the transport code.
                return retVal;
            }
            else//Modbus Protocol
            {
                // func 5 is the write-single-coil function code. FF 00 on the chosen clear coil
                // triggers the clear.
                Int16 func = 5;
                #region 數位模組
                // Analog modules whose ID lacks "026" either clear coil 0x0200 plus the channel
                // (for "7002") or coil 0x0109.
                if (io.module.aiCh > 0 && io.module.ID.IndexOf("026") < 0)
                {
                    if (io.module.ID == "7002")
                    {
                        // For "7002", channel 1 gives "01 05 02 01 FF 00" for address 1.
                        p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, func, chIndex);
                    }
                    else
                    {
                        // Other analog modules clear coil 0x0109, with no channel in the frame.
                        p.cmd = string.Format("{0:X2} {1:X2} 01 09 FF 00", io.netAddress, func);
                    }
                }
                else if (io.module.ID.IndexOf("7026") >= 0)
                    p.cmd = string.Format("{0:X2} {1:X2} 02 00 FF 00", io.netAddress, func);
                else if (io.module.ID.IndexOf("2026") >= 0)
                    p.cmd = string.Format("{0:X2} {1:X2} 03 00 FF 00", io.netAddress, func);
                else
                {
                    // Other modules clear coil 0x0200 plus the channel index.
                    p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, func, chIndex);
                }
                #endregion

                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The result of the coil write is the method's result. The reply bytes only go to
                // p.rec.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
                #endregion
            }
        }

        /// <summary>
        /// ReadDILatch 從Host透過CIO裡所定義的通訊參數,詢問Module DI Counts。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="HiLo">0:Low；1:High。</param>
        /// <param name="latchValue">取出的Latch值。</param>
        ///<param name="latchBitArr">[In]Byte Array,依Module型號決定Array大小。</param>
        /// <returns>回傳值</returns>
        public static short ReadDILatch(CIO io, ref CmdDebug p, int HiLo, ref uint latchValue, byte[] latchBitArr)
        {
            // retx and respTime come from the transport. The byte lengths place the latch digits
            // in the reply.
            short retx = 0;
            short respTime = 0;
            short diByteLen = 0;
            short doByteLen = 0;
            short retVal = 0;
            // p is marked as needing a response before either branch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            // Unlike ReadDI, there is no zero-count guard, so a module with 0 outputs skips no DO
            // digits.
            doByteLen = toByte(io.module.doCh);
            diByteLen = toByte(io.module.diCh);
            // latchValue is cleared because the Modbus loop adds into it.
            latchValue = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // HiLo is written as a decimal digit after "L", so HiLo 1 on address 1 gives
                    // "$01L1". Slot modules add "S{slot}".
                    cmd1 = string.Format("${0:X2}L{1}", io.netAddress, HiLo);
                }
                else
                {
                    cmd1 = string.Format("${0:X2}S{1}L{2}", io.netAddress, io.slotLocate, HiLo);
                }
                #endregion
                p.cmd = cmd1;
                // Offline, latchValue stays 0, and toBinary below then fills latchBitArr with
                // zeros.
                if (io.isOffline)//使用離線資料
                {
                    retVal = 0;
                    latchValue = 0;
                }

                if (!io.isOffline)
                {
                    // Online the query is always sent, and its code becomes retVal.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // Only '!' replies are parsed. Any other reply returns CIO_NotSupport
                        // without filling latchBitArr.
                        if (ret1[0] == '!')
                        {
                            // The latch digits follow doByteLen*2 DO digits counted from index 1.
                            // With 8 DO and 8 DI channels, the DI latch is the 2 digits at index
                            // 3.
                            latchValue = Convert.ToUInt32(ret1.Substring(1 + (doByteLen * 2), diByteLen * 2), 16);
                            retVal = 0;
                        }
                        else return (int)ErrorCode.CIO_NotSupport;
                    }
                }
                //轉換值到byteArr
                Protocol.toBinary(latchValue, io.module.diCh, latchBitArr);

                // retVal is 0 offline or after a parsed reply, or the transport code.
                return retVal;
            }
            else//Modbus Protocol
            {
                // Function 01 reads diCh coils from 0x0060 when HiLo is 0, and from 0x0040 for any
                // other HiLo value.
                if (HiLo == 0)
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 60 00 " + string.Format("{0:X2}", io.module.diCh);
                else
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 40 00 " + string.Format("{0:X2}", io.module.diCh);

                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Latch bytes are added low byte first from respArr[3], as in ReadDI.
                    for (short i = 0; i < diByteLen; i++)
                        latchValue += (uint)respArr[3 + i] << (i * 8);
                    Protocol.toBinary(latchValue, io.module.diCh, latchBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// ClearDILatch 從Host透過CIO裡所定義的通訊參數,清除Module Latch值；DI用來偵測ONOFF訊號，若無外部ON與OFF則不會清除Latch值。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short ClearDILatch(CIO io, ref CmdDebug p)
        {
            // retx and respTime come from the transport. There is no value to return.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC" clears the latches for the whole module, with no channel. Slot
                    // modules add "S{slot}".
                    cmd1 = string.Format("${0:X2}C", io.netAddress);
                }
                else
                {
                    cmd1 = string.Format("${0:X2}S{1}C", io.netAddress, io.slotLocate);
                }
                #endregion
                p.cmd = cmd1;
                // Offline the clear counts as done and nothing is sent.
                if (io.isOffline)//使用離線資料
                {
                    retVal = 0;
                }
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // '!' is accepted by leaving retVal at 0. Any other first character gives
                        // CIO_NotSupport.
                        if (ret1[0] == '!')
                        {
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                }
                return retVal;
            }
            else//Modbus Protocol
            {
                // "7065" and modules with analog inputs or outputs clear coil 0x0107. The others
                // clear coil 0x0100. Both writes use FF 00.
                if (io.module.ID == "7065" || io.module.aiCh > 0 || io.module.aoCh > 0)
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 07 FF 00";
                else
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 00 FF 00";

                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The coil write's code is returned, and its reply is kept in p.rec.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// SetWDTTimer 從Host透過CIO裡所定義的通訊參數,設定Module WDT超時時間。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="wdtTime">0~255秒。0則表示關閉,1~255為指定時間。</param>
        /// <param name="wdtEnable">WDT使能狀態。</param>
        /// <returns>回傳值</returns>
        public static short SetWDTTimer(CIO io, ref CmdDebug p, short wdtTime, short wdtEnable)
        {
            // retx and respTime come from the transport. The Modbus branch sends two frames and
            // reuses these for both.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                // The enable flag is written as a decimal digit after "3", and the time in hex.
                // The time width depends on the module.
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    //模組80.1172 WDT功能模組回應值不一致
                    if (io.module.ID == "WDT03") cmd1 = string.Format("~{0:X2}3{1}{2:X4}", io.netAddress, wdtEnable, wdtTime);
                    else cmd1 = string.Format("~{0:X2}3{1}{2:X2}", io.netAddress, wdtEnable, wdtTime);
                }
                else
                {
                    // Slot modules use three time digits, so the same values give "~013101E".
                    cmd1 = string.Format("~{0:X2}3{1}{2:X3}", io.netAddress, wdtEnable, wdtTime);
                }
                #endregion
                p.cmd = cmd1;

                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    // Substring(3) drops the leading character and the two address digits, so the
                    // record keeps "3", the enable digit and the time. The leading character goes
                    // to SetCmd separately as a hex code.
                    string s2 = cmd1.Substring(3);
                    // The record is stored under SET_WDT_STATUS_TIMER, which GetWDTTimer replays
                    // offline.
                    ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                        string.Format("{0:X2}", Convert.ToByte(cmd1[0])), "SET_WDT_STATUS_TIMER", s2);
                    // A negative len from SetCmd gives ConfigFile_GetError, and otherwise 0.
                    if (len < 0)
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                        retVal = 0;
                    #endregion
                }
                // Online the command is always sent, and its result replaces retVal.
                if (!io.isOffline)
                {
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // '!' is accepted by leaving retVal at 0. Any other reply gives
                    // CIO_NotSupport.
                    if (ret1[0] == '!')
                    {
                    }
                    else
                    {
                        retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                }

                return retVal;
            }
            else//Modbus Protocol
            {
                // cmdName is changed so the two Modbus frames can be told apart in p.
                p.cmdName = "SetWDTTimer";
                // Function 06 writes register 0x01E8 with high byte 00 and wdtTime in the low
                // byte, so 30 gives "01 06 01 E8 00 1E".
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 06 01 E8 00 " + string.Format("{0:X2}", wdtTime);
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    // The time write succeeded, so the method goes on to the enable write.
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    // If the time write fails, the method returns before the enable frame is sent.
                    return retVal;
                }

                //ON / OFF / KEEP
                p.cmdName = "SetWDTEnableStatus";
                // Function 0F writes 2 coils from 0x0103 with one data byte. 02 turns on the
                // second coil, 0x0104, and clears 0x0103, and 00 clears both. Any nonzero
                // wdtEnable sends 02.
                if (wdtEnable > 0)
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 01 03 00 02 01 02";
                else
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 01 03 00 02 01 00";
                // The second frame reuses cmdArr and gets a fresh respArr.
                cmdArr = Protocol.ModbusStrToByte(p.cmd);
                respArr = new byte[1024];
                // This second result is what the method returns.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// GetWDTTimer 從Host透過CIO裡所定義的通訊參數,詢問Module WDT超時時間。。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="wdtTime">0~255秒。0則表示關閉,1~255為指定時間。</param>
        /// <param name="wdtEnable">WDT使能狀態。</param>
        /// <returns>回傳值</returns>
        public static short GetWDTTimer(CIO io, ref CmdDebug p, ref short wdtTime, ref short wdtEnable)
        {
            // retx and respTime come from the transport. wdtTime and wdtEnable are written only on
            // success.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;

                // "~AA2" is sent for every module type, with no slot field.
                cmd1 = string.Format("~{0:X2}2", io.netAddress);
                #endregion

                p.cmd = cmd1;
                // Unlike most getters here, the record is read only when offline, not for slot
                // modules online.
                if ((io.isOffline))
                {
                    #region 初始化模組
                    int len = -1;
                    // The SET_WDT_STATUS_TIMER record is the one SetWDTTimer writes.
                    string s1 = OffLineIO.GetCmd(io.slotLocate, "SET_WDT_STATUS_TIMER", ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // s3 is the character encoded by the hex pair just before the record's
                        // last character.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // s4 drops the first 3 and last 3 characters of the record.
                        string s4 = s1.Substring(3, s1.Length - 6);
                        // The rebuilt reply is s3, the address as two hex digits, then s4.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only '!' replies are parsed. Any other reply returns CIO_NotSupport.
                    if (ret1[0] == '!')
                    {
                        // The enable digit sits at index 3 and is read as decimal. The time
                        // follows it at the width SetWDTTimer uses for the module.
                        wdtEnable = Convert.ToInt16(ret1.Substring(3, 1));
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            if (io.module.ID == "WDT03")
                            {
                                // "WDT03" reads four hex digits, so "!011001E" gives enable 1 and
                                // time 30.
                                wdtTime = Convert.ToInt16(ret1.Substring(4, 4), 16);
                            }
                            else
                            {
                                // Other IO_CUMM modules read two hex digits, so "!0111E" gives
                                // enable 1 and time 30.
                                wdtTime = Convert.ToInt16(ret1.Substring(4, 2), 16);
                            }
                        }
                        else
                            wdtTime = Convert.ToInt16(ret1.Substring(4, 3), 16);
                        retVal = 0;
                    }
                    else return (int)ErrorCode.CIO_NotSupport;
                }

                return retVal;
            }
            else//Modbus Protocol
            {
                p.cmdName = "GetWDTTimer";
                // Function 03 reads one holding register at 0x01E8, the one SetWDTTimer writes.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 03 01 E8 00 01";
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The register is big-endian, so bytes 00 1E give 30.
                    wdtTime = (short)((respArr[3] << 8) + respArr[4]);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    // If the time read fails, the method returns without reading the enable coil.
                    return retVal;
                }

                //ON / OFF / KEEP
                p.cmdName = "GetWDTEnableStatus";
                // Function 01 reads one coil at 0x0104, the coil SetWDTTimer turns on when
                // enabling.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 01 04 00 01";
                cmdArr = Protocol.ModbusStrToByte(p.cmd);
                respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // With one coil requested, respArr[3] is 0 or 1 and is taken as wdtEnable.
                    wdtEnable = respArr[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// GetWDTStatus 從Host透過CIO裡所定義的通訊參數,詢問Module WDT目前的超時狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="wdtStatus">true:模組處於WDT超時狀態。</param>
        /// <returns>回傳值</returns>
        public static short GetWDTStatus(CIO io, ref CmdDebug p, ref bool wdtStatus)
        {
            // retx and respTime come from the transport. wdtStatus is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before either branch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;

                // "~AA0" asks for the module status, with no slot field.
                cmd1 = string.Format("~{0:X2}0", io.netAddress);
                #endregion
                p.cmd = cmd1;
                if (io.isOffline)//使用離線資料
                {
                    retVal = 0;
                    // Offline the fixed reply "!0100" is used, so the status byte is 00 and
                    // wdtStatus becomes false.
                    ret1 = "!0100";
                }
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply is parsed below.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The two hex digits at index 3 are the status byte. Bit value 4 means the
                        // watchdog has timed out, so "!0104" gives true and "!0100" gives false.
                        if ((Convert.ToInt16(ret1.Substring(3, 2), 16) & 4) == 4)
                            wdtStatus = true;
                        else
                            wdtStatus = false;
                        retVal = 0;
                    }
                    else return (int)ErrorCode.CIO_NotSupport;
                }

                return retVal;
            }
            else//Modbus Protocol
            {
                Int16 func = 1;
                // Function 01 reads one coil at 0x010D, the coil ResetWDT writes.
                p.cmd = string.Format("{0:X2} {1:X2} 01 0D 00 01", io.netAddress, func);

                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Any nonzero first data byte counts as timed out.
                    if (respArr[3] > 0)
                        wdtStatus = true;
                    else
                        wdtStatus = false;
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// ResetWDT 從Host透過CIO裡所定義的通訊參數,重置Module WDT超時狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short ResetWDT(CIO io, ref CmdDebug p)
        {
            // retx and respTime come from the transport. There is no value to return.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;

                // "~AA1" resets the watchdog status, with no slot field.
                cmd1 = string.Format("~{0:X2}1", io.netAddress);
                #endregion
                p.cmd = cmd1;
                if (io.isOffline)//使用離線資料
                {
                    retVal = 0;
                    // Offline the fixed reply "!01" is used, so the method reports success.
                    ret1 = "!01";
                }
                if (!io.isOffline)
                {
                    // Online the reset is always sent.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // '!' is accepted by leaving retVal at 0. Any other reply gives
                    // CIO_NotSupport.
                    if (ret1[0] == '!')
                    {
                    }
                    else
                    {
                        retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                }
                return retVal;
            }
            else//Modbus Protocol
            {
                // Function 05 writes FF 00 to coil 0x010D, the coil GetWDTStatus reads.
                p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 0D FF 00";
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    return retVal;
                }
            }
        }

        /// <summary>
        /// SetDIReverseFlag 從Host透過CIO裡所定義的通訊參數,設定Module DI反向模式;利用此Function可改變targetModule的DI On/Off狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取</param>
        /// <param name="Flag">0:反向；1:不反向。</param>
        /// <returns>回傳值</returns>
        public static short SetDIReverseFlag(CIO io, ref CmdDebug p, short Flag)
        {
            // retx and respTime come from the transport.
            short retx = 0, respTime = 0;
            // retVal stays 0 unless a step below sets it.
            short retVal = 0;

            // Default and DCON share the DCON branch, and Modbus and ModbusTCP share the frame
            // branch. Any other protocol value returns NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    // Only IO_CUMM modules build and send a command. Other module types reach the
                    // break and return 0 without a request.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        #region Set command string

                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        // This inner check repeats the outer one, so cmd1 is always set when this
                        // block runs.
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The flag is sent as two hex digits after "D", so Flag 4 on address 1
                            // gives "~01D04".
                            cmd1 = string.Format("~{0:X2}D{1:X2}", io.netAddress, Flag);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            // The record keeps the text after "~AA", that is "D" and the flag
                            // digits, under DI_REVERSE, which GetDIReverseFlag replays.
                            string s2 = cmd1.Substring(3);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), "DI_REVERSE", s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        // Online the command is always sent, and its result replaces retVal.
                        if (!io.isOffline)
                        {
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    // Reached only by non-IO_CUMM modules on the DCON protocols, with retVal still
                    // 0.
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    Int16 func;
                    // "7088" keeps the flag in coil 0x0115. Flag 1 writes FF 00, and any other
                    // value writes 00 00.
                    if (io.module.ID == "7088")
                    {
                        func = 5;
                        if (Flag == 1)
                            p.cmd = string.Format("{0:X2} {1:X2} 01 15 FF 00", io.netAddress, func);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 00", io.netAddress, func);
                    }
                    else
                    {
                        // Other modules use function 46 with a one-byte flag. The sub-code is 2A
                        // when the module has analog inputs and 29 otherwise.
                        if (io.module.aiCh > 0)
                        {
                            p.cmd = string.Format("{0:X2} 46 2A {1:X2}", io.netAddress, Flag);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} 46 29 {1:X2}", io.netAddress, Flag);
                        }
                    }
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The frame's result code becomes retVal.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        return 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        // On failure p is filled, and retVal keeps the transport code through the
                        // break.
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    // Protocol values outside the four listed ones are rejected without a request.
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetDIReverseFlag 從Host透過CIO裡所定義的通訊參數,查詢Module DI反向模式，因用來做DI訊號正反判斷，
        /// 除非您知道反向旗標Flag為多少,否則請勿隨意setDIReverseFlag與getDIReverseFlag連續操作，將造成反向錯亂。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="DIFlag">[Out]true: DI On/Off狀態反向；false: DI On/Off狀態不反向。</param>
        /// <returns>回傳值</returns>
        public static short GetDIReverseFlag(CIO io, ref CmdDebug p, ref short DIFlag)
        {
            // retx and respTime come from the transport. DIFlag is written only after a parsed
            // reply.
            short retx = 0, respTime = 0;
            short retVal = 0;
            // Any useProtocol value of 1 or more takes the Modbus branch below.
            if (io.useProtocol < 1)
            {
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // IO_CUMM modules are asked with "~AAD". Other module types leave cmd1 empty.
                    cmd1 = string.Format("~{0:X2}D", io.netAddress);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    // The DI_REVERSE record is the one SetDIReverseFlag writes and the sync below
                    // rewrites.
                    string s1 = OffLineIO.GetCmd(io.slotLocate, "DI_REVERSE", ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // s3 is the character encoded by the hex pair just before the record's
                        // last character.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The flag is the two characters at index 3 of the record.
                        string s4 = s1.Substring(3, 2);
                        // The rebuilt reply is s3, the address and the two flag digits.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only '!' replies are parsed. Any other reply gives CIO_NotSupport.
                    if (ret1[0] == '!')
                    {
                        // The two hex digits at index 3 are the flag, so "!0104" gives 4. This is
                        // the value GetDOPowerON and GetDOSafeValue test against 4.
                        DIFlag = Convert.ToInt16(ret1.Substring(3, 2), 16);
                        #region 同步更新檔案
                        // For slot modules without remote8K, the record is rewritten with the flag
                        // just read, so an offline replay matches the module.
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            int len = -1;
                            string s1 = OffLineIO.GetCmd(io.slotLocate, "DI_REVERSE", ref len);
                            string s2 = ret1.Substring(3);
                            // The new record is "7ED", the reply text after index 3, then "21F".
                            // For reply "!0104" that gives "7ED0421F", whose index 3 holds "04"
                            // and whose hex pair before the last character is "21", as the offline
                            // read above expects.
                            s1 = "7ED" + s2 + "21F";
                            // UpdateCmd replaces the DI_REVERSE entry. Its return value is not
                            // used.
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, "DI_REVERSE", s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else
            {
                short func;
                // "7088" reads one coil at 0x0115, the one SetDIReverseFlag writes for it.
                if (io.module.ID == "7088")
                {
                    func = 1;
                    p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 01", io.netAddress, func);
                }
                else
                {
                    // Other modules use function 46 with no data byte. The sub-code is 29 when the
                    // module has analog inputs and 2A otherwise.
                    if (io.module.aiCh > 0)
                    {
                        p.cmd = string.Format("{0:X2} 46 29", io.netAddress);
                    }
                    else
                    {
                        p.cmd = string.Format("{0:X2} 46 2A", io.netAddress);
                    }
                }
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // The read's code becomes retVal.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The first data byte is taken as the flag.
                    DIFlag = respArr[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            // retVal is 0, CIO_NotSupport, ConfigFile_GetError or the transport code.
            return retVal;

        }
        
        /// <summary>
        /// HostOK 從Host透過CIO裡所定義的通訊參數,發送Host定義的通訊參數函式。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short HostOK(CIO io, ref CmdDebug p)
        {
            // retx and respTime are passed to the transport but not copied into p here.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // The command is marked as a broadcast before either branch.
            p.cmdType = (int)DCONCmdType.Broadcast;
            //DCON Protocol
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;

                // "~**" carries no module address, so it goes to all modules on the line.
                cmd1 = "~**";
                #endregion
                p.cmd = cmd1;
                // io.delayTime is set to 20 before the send, on the same io object the caller
                // holds.
                io.delayTime = 20;
                // The broadcast's transport code is returned. No reply is checked.
                retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
            }
            else//Modbus Protocol
            {
                // On Modbus the module name is requested into p.rec, and that call's code is
                // returned.
                retVal = Protocol.GetModuleName(io, ref p.rec);
            }
            return retVal;
        }


        #region 內部operator
        /// <summary>
        /// toByte。
        /// </summary>
        /// <param name="bitCnt">bit數量。</param>
        /// <returns>回傳值</returns>
        public static short toByte(short bitCnt)
        {
            // 1 to 6 bits return 1 directly. 7 also gives 1 through the rounding below, since (7 +
            // 7) / 8 = 1.
            if ((bitCnt < 7) && (bitCnt > 0))
                return 1;
            else
            {
                // Other counts round up to whole bytes: 12 gives 19 / 8 = 2, and 16 gives exactly
                // 2. A count of 0 gives 0.
                if (bitCnt % 8 != 0)
                {
                    return (short)((bitCnt + 7) / 8);
                }
                else return (short)(bitCnt / 8);
            }
        }

        #endregion

        #region PWMIODemo
        /// <summary>
        /// SetPWMDuty 從Host透過CIO裡所定義的通訊參數，設定PWM功能單一Channel的Duty。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="duty">0.0~100.0。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMDuty(CIO io, ref CmdDebug p, short chIndex, float duty)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // The protocols are handled as in SetDIReverseFlag: Default and DCON share one branch,
            // Modbus and ModbusTCP another, and other values return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build and send a command. Other module types break out
                    // and return 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The duty is printed with one decimal after "C{ch}D", so channel 1
                            // and 45.5 give "$01C1D45.5", and 5 gives "05.0".
                            cmd1 = string.Format("${0:X2}C{1:X1}D{2:00.0}", io.netAddress, chIndex, duty);
                        }
                        p.cmd = cmd1;
                        // For slot modules and offline projects, unless remote8K is set, the
                        // command is stored per channel.
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C1D45.5".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The record key names the channel in decimal, for example
                            // "CH1_PWM_DUTY".
                            s3 = string.Format("CH{0}_PWM_DUTY", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        // Online the command is always sent, and its result replaces retVal.
                        if (!io.isOffline)
                        {
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    // Reached only by non-IO_CUMM modules on the DCON protocols, returning 0.
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 6;
                    // Duty is sent in tenths as a high and a low byte. For example, 45.5 gives
                    // 455, which is 01 C7. The register is 0xC0 plus the channel index.
                    p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 0xc0 + chIndex, (int)(duty * 10 / 256), (int)(duty * 10) % 256);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The write's result code is what the method returns after the break.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    // Protocol values outside the four listed ones return NotSupprot without a
                    // request.
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMDuty 從Host透過CIO裡所定義的通訊參數，詢問PWM功能單一Channel目前的Duty。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="duty">%。0.0~100.0。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMDuty(CIO io, ref CmdDebug p, short chIndex, ref float duty)
        {
            // retx and respTime come from the transport. duty is written only after a parsed
            // reply.
            short retx = 0, respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}D" asks for one channel's duty. Other module types leave cmd1
                    // empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}D", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The per-channel record key matches the one SetPWMDuty writes.
                    s2 = string.Format("CH{0}_PWM_DUTY", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        // s3 is the character encoded by the hex pair just before the record's
                        // last character.
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The four characters at index 5 are the duty text. In a record such as
                        // "24C1D45.521F" they are "45.5".
                        string s4 = s1.Substring(5, 4);
                        // The rebuilt reply is s3, the address and the four duty characters.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The four characters at index 3 are read as a number, so "!0145.5" gives
                        // 45.5.
                        duty = Convert.ToSingle(ret1.Substring(3, 4));
                        #region 同步更新檔案
                        // For slot modules without remote8K the record is rewritten from the
                        // reply.
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_DUTY", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The rewritten record has "24C", the channel in decimal, "D", the
                            // reply text after index 3, and "21F". Channel 1 and "!0145.5" give
                            // "24C1D45.521F", which the offline read above splits again.
                            s1 = "24C" + chIndex + "D" + s3 + "21F";
                            // UpdateCmd replaces the channel's record. Its return value is not
                            // used.
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else
            {
                #region Set command string
                Int16 func = 3;
                // Duty registers start at 192 (0xC0) plus the channel index.
                p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 01", io.netAddress, func, 192 + chIndex);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The register holds tenths, so bytes 03 E8 give 1000, which is 100.0.
                    duty = (float)((respArr[3] * 256 + respArr[4]) / 10.0);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SetPWMFrequency 從Host透過CIO裡所定義的通訊參數，設定PWM功能單一Channel的Frequency。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="freq">Frequency。value。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMFrequency(CIO io, ref CmdDebug p, short chIndex, uint freq)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The frequency is printed as at least six decimal digits, so channel
                            // 0 and 1000 give "$01C0F001000". Larger values print more digits.
                            cmd1 = string.Format("${0:X2}C{1:X1}F{2:000000}", io.netAddress, chIndex, freq);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C0F001000".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The record key names the channel, for example "CH0_PWM_FREQUENCY".
                            s3 = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    // Function 16 writes several registers at once, here two per channel.
                    Int16 func = 16;
                    // The 32-bit frequency is split into 16-bit words. 100000 is 0x000186A0, so
                    // hiWord is 1 and lowWord is 0x86A0.
                    UInt16 hiWord = (UInt16)(freq / 0x00010000);
                    UInt16 lowWord = (UInt16)(freq % 0x00010000);
                    // Registers start at 0x02E0 plus twice the channel. The low word goes first,
                    // so 100000 sends "86 A0 00 01" after the byte count 04.
                    p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, func, 0xe0 + chIndex * 2, lowWord / 256, lowWord % 256, hiWord / 256, hiWord % 256);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The write's result code is what the method returns.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMFrequency 從Host透過CIO裡所定義的通訊參數，詢問PWM功能單一Channel的Frequency。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="freq">頻率。value。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMFrequency(CIO io, ref CmdDebug p, short chIndex, ref uint freq)
        {
            // retx and respTime come from the transport. freq is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}F" asks for one channel's frequency. Other module types leave cmd1
                    // empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}F", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The per-channel key matches the one SetPWMFrequency writes.
                    s2 = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The six characters at index 5 are the frequency digits. In
                        // "24C0F00100021F" they are "001000".
                        string s4 = s1.Substring(5, 6);
                        // The rebuilt reply is s3, the address and the six digits.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == (int)ErrorCode.Normal)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The six characters at index 3 are read as decimal, so "!01001000" gives
                        // 1000.
                        freq = Convert.ToUInt32(ret1.Substring(3, 6));
                        #region 同步更新檔案
                        // For slot modules without remote8K the record is rewritten from the
                        // reply.
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The record has "24C", the channel in decimal, "F", the reply text
                            // after index 3, and "21F". Channel 0 and "!01001000" give
                            // "24C0F00100021F".
                            s1 = "24C" + chIndex + "F" + s3 + "21F";
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else
            {
                #region Set command string
                Int16 func = 3;
                // Function 03 reads two registers from 224 (0xE0) plus twice the channel, with
                // address high byte 02.
                p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 02", io.netAddress, func, 224 + chIndex * 2);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The first register is the low word and the second the high word, so bytes 86
                    // A0 00 01 give 0x86A0 + 65536 = 100000.
                    freq = (uint)(respArr[3] * 256 + respArr[4] + respArr[5] * 256 * 256 * 256 + respArr[6] * 256 * 256);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SetPWMContinueMode PWM輸出脈衝設定連續輸出模式。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="mode">mode=0輸出指定脈衝，mode=1輸出連續模式。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMContinueMode(CIO io, ref CmdDebug p, short chIndex, short mode)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The mode is written as a decimal digit after "M", so channel 2 and
                            // mode 1 give "$01C2M1".
                            cmd1 = string.Format("${0:X2}C{1:X1}M{2}", io.netAddress, chIndex, mode);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C2M1".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The key names the channel, for example "CH2_PWM_PULSEMODE".
                            s3 = string.Format("CH{0}_PWM_PULSEMODE", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 5;
                    // Coil 0x0360 plus the channel holds the mode. Mode 1 writes ff 00, and any
                    // other mode writes 00 00.
                    if (mode == 1)
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} ff 00", io.netAddress, func, 0x60 + chIndex);
                    else
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 00", io.netAddress, func, 0x60 + chIndex);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The coil write's result code is what the method returns.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMContinueMode 從Host透過CIO裡所定義的通訊參數，詢問PWM功能"單一Channel" Pulse Mode。。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="mode">mode=0輸出指定脈衝，mode=1輸出連續模式。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMContinueMode(CIO io, ref CmdDebug p, short chIndex, ref short mode)
        {
            // retx and respTime come from the transport. mode is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}M" asks for one channel's mode. Other module types leave cmd1
                    // empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}M", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The key matches the one SetPWMContinueMode writes.
                    s2 = string.Format("CH{0}_PWM_PULSEMODE", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The one character at index 5 is the mode. In "24C2M121F" it is "1".
                        string s4 = s1.Substring(5, 1);
                        // The rebuilt reply is s3, the address and the mode digit.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The mode digit at index 3 is read as decimal, so "!011" gives 1.
                        mode = Convert.ToInt16(ret1.Substring(3, 1));
                        #region 同步更新檔案
                        // Unlike the duty and frequency getters, this rewrite condition also
                        // admits offline projects, so an offline replay rewrites the record with
                        // its own text.
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_PULSEMODE", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The record has "24C", the channel in decimal, "M", the reply text
                            // after index 3, and "21F", so "!011" on channel 2 gives "24C2M121F".
                            s1 = "24C" + chIndex + "M" + s3 + "21F";
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else//ModBus
            {
                #region Set command string
                Int16 func = 1;
                // Function 01 reads the one coil at 0x0360 plus the channel.
                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 01", io.netAddress, func, 0x60 + chIndex);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                // respArr receives the one-coil reply.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    //respArr[3]即Mode值
                    mode = respArr[3];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SetPWMPulseCount 從Host透過CIO裡所定義的通訊參數，設定PWM會輸出的脈衝數。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="cnt">Frequency。value。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex, int cnt)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The count is printed as at least four hex digits after "P", so
                            // channel 0 and 1000 give "$01C0P03E8".
                            cmd1 = string.Format("${0:X2}C{1:X1}P{2:X4}", io.netAddress, chIndex, cnt);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C0P03E8".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The key names the channel, for example "CH0_PWM_PULSECNT".
                            s3 = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 6;
                    // Function 06 writes register 0x0320 plus the channel with the count's high
                    // and low bytes, so 1000 gives "03 E8" and channel 0 gives "01 06 03 20 03
                    // E8".
                    p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 0x20 + chIndex, (UInt16)(cnt / 256), (UInt16)cnt % 256);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The write's result code is what the method returns.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMPulseCount 從Host透過CIO裡所定義的通訊參數，詢問PWM功能"單一Channel" 會輸出的脈衝數。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="cnt">會有的脈衝數量。. </param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex, ref int cnt)
        {
            // retx and respTime come from the transport. cnt is written only after a parsed reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}P" asks for one channel's pulse count. Other module types leave
                    // cmd1 empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}P", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The key matches the one SetPWMPulseCount writes.
                    s2 = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The four characters at index 5 are the count digits. In "24C0P03E821F"
                        // they are "03E8".
                        string s4 = s1.Substring(5, 4);
                        // The rebuilt reply is s3, the address and the four digits.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == (int)ErrorCode.Normal)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The four characters at index 3 are read as hex, so "!0103E8" gives 1000.
                        cnt = Convert.ToInt32(ret1.Substring(3, 4), 16);
                        #region 同步更新檔案
                        // As in GetPWMContinueMode, the rewrite condition includes offline
                        // projects.
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The record has "24C", the channel in decimal, "P", the reply text
                            // after index 3, and "21F".
                            s1 = "24C" + chIndex + "P" + s3 + "21F";
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else
            {
                #region Set command string
                Int16 func = 3;
                // Function 03 reads the one register at 0x0320 plus the channel.
                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 01", io.netAddress, func, 0x20 + chIndex);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The register is big-endian, so bytes 03 E8 give 1000.
                    cnt = respArr[3] * 256 + respArr[4];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SetPWMDITriggerConfig 從Host透過CIO裡所定義的通訊參數，設定PWM功能設定DI訊號觸發模式。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="config">0:非觸發模式，輸出脈衝僅依指令輸出；1:high-level DI觸發模式，在DI訊號為high-level狀態才會輸出脈衝；
        /// 2:Low-level DI觸發模式，在DI訊號為low-level狀態才会輸出脈衝。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMDITriggerConfig(CIO io, ref CmdDebug p, short chIndex, short config)
        {
            // retx and respTime come from the transport. The Modbus branch may send two frames.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // The config is one hex digit after "T", so channel 1 and config 2
                            // give "$01C1T2".
                            cmd1 = string.Format("${0:X2}C{1:X1}T{2:X1}", io.netAddress, chIndex, config);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C1T2".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The key names the channel, for example "CH1_PWM_TRIGSTATE".
                            s3 = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 5;
                    // Coil 0x0380 plus the channel turns triggering on or off. Config 0 writes 00
                    // 00, and any other value writes ff 00.
                    if (config == 0)
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 00", io.netAddress, func, 0x80 + chIndex);
                    else
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} ff 00", io.netAddress, func, 0x80 + chIndex);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The trigger write's result decides whether the level write follows.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    // The level coil is written only after the trigger write succeeded and only
                    // for a positive config.
                    if (retVal == 0)
                    {
                        if (config > 0)
                        {
                            #region Set command string
                            // Coil 0x03A0 plus the channel holds the level. Config 2 writes 00 00
                            // (low level), and any other positive value writes ff 00 (high level).
                            if (config == 2)
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 00", io.netAddress, func, 0xa0 + chIndex);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} ff 00", io.netAddress, func, 0xa0 + chIndex);
                            #endregion
                            #region ModbusCmdExe
                            cmdArr = Protocol.ModbusStrToByte(p.cmd);
                            respArr = new byte[1024];
                            // The level write's result becomes the method's result.
                            retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                            if (retVal == 0)
                            {
                                p.responseTime = respTime;
                                p.rec = Protocol.ModbusByteToStr(respArr, retx);
                                retVal = 0;
                            }
                            else
                            {
                                p.responseTime = respTime;
                                p.rec = Protocol.ModbusByteToStr(respArr, retx);
                            }
                            #endregion
                        }
                    }
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMDITriggerConfig 從Host透過CIO裡所定義的通訊參數，詢問PWM功能"單一Channel"的模式狀態。
        /// 依DI信號Level高低或與Host直接輸出脈衝。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="chIndex">Channel Index。</param>
        /// <param name="config">0:非觸發模式，輸出脈衝僅依指令輸出；1:high-level DI觸發模式，在DI訊號為high-level狀態才會輸出脈衝；
        /// 2:Low-level DI觸發模式，在DI訊號為low-level狀態才会輸出脈衝。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMDITriggerConfig(CIO io, ref CmdDebug p, short chIndex, ref short config)
        {
            // retx and respTime come from the transport. config is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}T" asks for one channel's trigger config. Other module types leave
                    // cmd1 empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}T", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The key matches the one SetPWMDITriggerConfig writes.
                    s2 = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The one character at index 5 is the config. In "24C1T221F" it is "2".
                        string s4 = s1.Substring(5, 1);
                        // The rebuilt reply is s3, the address and the config digit.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The config digit at index 3 is read as decimal, so "!012" gives 2.
                        config = Convert.ToInt16(ret1.Substring(3, 1));
                        #region 同步更新檔案
                        // The rewrite condition includes offline projects, as in
                        // GetPWMContinueMode.
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The record has "24C", the channel in decimal, "T", the reply text
                            // after index 3, and "21F".
                            s1 = "24C" + chIndex + "T" + s3 + "21F";
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else//Modbus
            {
                #region Set command string
                Int16 func = 1;
                // Eight trigger coils are read from 0x80, then for an enabled channel the level
                // coils from 0xA0 (ON for config 1, OFF for config 2). chIndex must be from 0 to 7,
                // or arrB[chIndex] throws.
                p.cmd = string.Format("{0:X2} {1:X2} 03 80 00 08", io.netAddress, func);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // arrB takes the eight trigger coils as separate entries.
                    byte[] arrB = new byte[8];
                    // Only the first data byte is used, which covers all eight requested coils.
                    Protocol.toBinary(respArr[3], 8, arrB);
                    // A channel whose trigger coil is on reads as config 1 until the level read
                    // below.
                    config = arrB[chIndex];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
                // The level coils are read only when the trigger coil is on. A channel with
                // triggering off stays 0.
                if (retVal == 0 && config == 1)
                {
                    p.cmd = string.Format("{0:X2} {1:X2} 03 A0 00 08", io.netAddress, func);
                    cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    // respArr is reused without clearing. If this read fails, config stays 1 and
                    // the error code is returned.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    // A level bit of 0 means low-level triggering. Level byte 0x01 gives config 2
                    // for channel 2, since (1 >> 2) & 1 is 0, and leaves config 1 for channel 0.
                    if (retVal == 0 && ((respArr[3] >> chIndex) & 1) == 0)
                        config = 2;
                }
            }
            return retVal;
        }

        /// <summary>
        /// SetPWMStart 從Host透過CIO裡所定義的通訊參數，設定PWM功能PWM整體啟動狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        ///<param name="enStatus">PWM 整體啟動狀態；0:OFF ； 1:ON。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMStart(CIO io, ref CmdDebug p, short enStatus)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // enStatus is two hex digits after "DO", so 1 on address 1 gives
                            // "@01DO01".
                            cmd1 = string.Format("@{0:X2}DO{1:X2}", io.netAddress, enStatus);
                        }
                        p.cmd = cmd1;
                        // Offline the command is not sent and success is returned. ret1 is set but
                        // p.rec is not.
                        if (io.isOffline)//使用離線資料
                        {
                            retVal = 0;
                            ret1 = "!01";
                        }
                        else
                        {
                            // Online the command is sent, and its transport code becomes retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                            if (retVal == 0)
                            {
                                p.responseTime = respTime;
                                p.rec = ret1;
                                // Only a reply starting with '?' counts as rejection here. Any
                                // other reply is treated as success.
                                if (ret1[0] == '?')
                                {
                                    // A rejection is reported as a watchdog caution when
                                    // io.wdtTimeout is set, as in WriteDO.
                                    if (io.wdtTimeout)
                                    {
                                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                    }
                                    retVal = (int)ErrorCode.CIO_NotSupport;
                                }
                            }
                        }
                        return retVal;
                    }
                    break;
                #endregion
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    // Function 0F writes several coils starting at coil 0.
                    Int16 func = 0x0f;
                    UInt16 addr = 0x00;
                    // pwmCh coils are written with one data byte, the low byte of enStatus, so bit
                    // 0 sets coil 0. enStatus 3 with 4 channels gives "01 0F 00 00 00 04 01 03",
                    // turning on coils 0 and 1.
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2} {5:X2} {6:X2}", io.netAddress, func, addr / 256, addr % 256,
                        io.module.pwmCh, 1, enStatus & 0xff);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The transport code becomes retVal after the break.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        // The watchdog caution is raised on success and on failure when
                        // io.wdtTimeout is set.
                        if (io.wdtTimeout)
                        {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        if (io.wdtTimeout)
                        {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }
        #region Sync PWM Functions

        /// <summary>
        /// SetPWMSynChannel 從Host透過CIO裡所定義的通訊參數，設定PWM功能Channel同步啟動狀態。
        /// 對欲啟動Channel設定1，其餘Channel為狀態0。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        ///<param name="chIndex">Channel Index。</param>
        ///<param name="enStatus">PWM Channel 同步啟動狀態；0:OFF ； 1:ON。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SetPWMSynChannel(CIO io, ref CmdDebug p, short chIndex, short enStatus)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // Only the low bit of enStatus is sent after "N", so channel 2 and
                            // enStatus 3 give "$01C2N1".
                            cmd1 = string.Format("${0:X2}C{1:X1}N{2}", io.netAddress, chIndex, enStatus & 1);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            string s2 = string.Empty;
                            // s2 keeps the text after "$AA", such as "C2N1".
                            s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            // The key names the channel, for example "CH2_PWM_SYNCSTATE".
                            s3 = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 5;
                    // Coil 0x03C0 plus the channel holds the sync state. Only enStatus 1 writes ff
                    // 00, and every other value writes 00 00.
                    if (enStatus == 1)
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} ff 00", io.netAddress, func, 0xc0 + chIndex);
                    else
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 00", io.netAddress, func, 0xc0 + chIndex);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The coil write's code is what the method returns.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPWMSynChannel 從Host透過CIO裡所定義的通訊參數，詢問PWM功能Channel同步啟動狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        ///<param name="chIndex">Channel Index。</param>
        ///<param name="enStatus">PWM Channel 同步啟動狀態。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMSynChannel(CIO io, ref CmdDebug p, short chIndex, ref short enStatus)
        {
            // retx and respTime come from the transport. enStatus is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Any useProtocol value of 1 or more takes the Modbus branch.
            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAC{ch}N" asks for one channel's sync state. Other module types leave cmd1
                    // empty.
                    cmd1 = string.Format("${0:X2}C{1:X1}N", io.netAddress, chIndex);
                }
                p.cmd = cmd1;
                if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                {
                    #region 初始化模組
                    int len = -1;
                    string s2 = string.Empty;
                    // The key matches the one SetPWMSynChannel writes.
                    s2 = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);
                    string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                    if ((s1 == string.Empty) || (len < 0))
                        retVal = (int)ErrorCode.ConfigFile_GetError;
                    else
                    {
                        string s3 = Convert.ToChar(Convert.ToByte(s1.Substring(s1.Length - 3, 2), 16)).ToString();
                        // The one character at index 5 is the state. In "24C2N121F" it is "1".
                        string s4 = s1.Substring(5, 1);
                        // The rebuilt reply is s3, the address and the state digit.
                        ret1 = string.Format("{0}{1:X2}{2}", s3, io.netAddress, s4);
                        retVal = 0;
                    }
                    #endregion
                }
                #endregion
                if (!io.isOffline)
                {
                    // Online the query is always sent, and its reply replaces the rebuilt one.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The state digit at index 3 is read as decimal, so "!011" gives 1.
                        enStatus = Convert.ToInt16(ret1.Substring(3, 1));
                        #region 同步更新檔案
                        // For slot modules without remote8K the record is rewritten from the
                        // reply.
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            int len = -1;
                            string s2 = string.Empty;
                            s2 = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);
                            string s1 = OffLineIO.GetCmd(io.slotLocate, s2, ref len);
                            string s3 = ret1.Substring(3);
                            // The record has "24C", the channel in decimal, "N", the reply text
                            // after index 3, and "21F".
                            s1 = "24C" + chIndex + "N" + s3 + "21F";
                            string ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref len, s2, s1);
                        }
                        #endregion
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
            }
            else//Modbus
            {
                #region Set command string
                Int16 func = 1;
                // Function 01 reads eight coils from 0x03C0, one per channel.
                p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} 00 08", io.netAddress, func, 0xc0);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    byte[] arrB = new byte[8];
                    // The first data byte holds all eight sync coils.
                    Protocol.toBinary(respArr[3], 8, arrB);
                    // chIndex must be from 0 to 7, the size of arrB.
                    enStatus = arrB[chIndex];
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SyncPWMStart 在啟動SyncPWM啟動狀態下Channel才會啟動。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        ///<param name="enStatus">PWM 同步啟動狀態；0:OFF ； 1:ON。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SyncPWMStart(CIO io, ref CmdDebug p, short enStatus)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // enStatus is one hex digit after "Y", so 1 gives "$01Y1".
                            cmd1 = string.Format("${0:X2}Y{1:X1}", io.netAddress, enStatus);
                        }
                        p.cmd = cmd1;
                        // Offline nothing is sent and success is returned. p.rec is not updated.
                        if (io.isOffline)//使用離線資料
                        {
                            retVal = 0;
                            ret1 = "!01";
                        }
                        else
                        {
                            // Online the command is sent, and its code becomes retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                            if (retVal == 0)
                            {
                                p.responseTime = respTime;
                                p.rec = ret1;
                                // As in SetPWMStart, only a '?' reply counts as rejection.
                                if (ret1[0] == '?')
                                {
                                    // A rejection raises the watchdog caution when io.wdtTimeout
                                    // is set.
                                    if (io.wdtTimeout)
                                    {
                                        EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                    }
                                    retVal = (int)ErrorCode.CIO_NotSupport;
                                }
                            }
                        }
                        return retVal;
                    }
                    break;
                #endregion
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 5;
                    // Coil 0x0121 starts synchronized output. Only enStatus 1 writes ff 00, and
                    // other values write 00 00.
                    if (enStatus == 1)
                        p.cmd = string.Format("{0:X2} {1:X2} 01 21 ff 00", io.netAddress, func);
                    else
                        p.cmd = string.Format("{0:X2} {1:X2} 01 21 00 00", io.netAddress, func);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The coil write's code is returned after the break.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        // The watchdog caution is raised on success and on failure when
                        // io.wdtTimeout is set.
                        if (io.wdtTimeout)
                        {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        if (io.wdtTimeout)
                        {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }
        #endregion

        /// <summary>
        /// SavePWMConfig 從Host透過CIO裡所定義的通訊參數，向Module發出PWM功能將型態狀態存進EEPROM的指令，掉電時儲存與PWM啟動相關參數。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short SavePWMConfig(CIO io, ref CmdDebug p)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Default and DCON share one branch, Modbus and ModbusTCP another, and other values
            // return NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // "$AAW" carries no channel or value.
                            cmd1 = string.Format("${0:X2}W", io.netAddress);
                        }
                        p.cmd = cmd1;
                        if (((io.slotLocate >= 0) || (io.isOffline)) && !io.module.remote8K)
                        {
                            #region 初始化模組
                            int len = -1;
                            // After "$AA" only the letter "W" is left, and it is stored under the
                            // "SAVE_PWM" key.
                            string s2 = cmd1.Substring(3);
                            string s3 = string.Empty;
                            s3 = "SAVE_PWM";
                            ret1 = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref len,
                                string.Format("{0:X2}", Convert.ToByte(cmd1[0])), s3, s2);
                            // A negative len after SetCmd gives ConfigFile_GetError.
                            if (len < 0)
                                retVal = (int)ErrorCode.ConfigFile_GetError;
                            else
                                retVal = 0;
                            #endregion
                        }
                        #endregion
                        if (!io.isOffline)
                        {
                            // Online the command is always sent, and its result replaces retVal.
                            retVal = IOAPI.doDCONCmd(io, p, ref retx, p.cmd, ref ret1, ref respTime);
                        }
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    #region Set command string
                    Int16 func = 5;
                    // Function 05 writes ff 00 to coil 0x0120 to save.
                    p.cmd = string.Format("{0:X2} {1:X2} 01 20 ff 00", io.netAddress, func);
                    #endregion
                    #region ModbusCmdExe
                    byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] respArr = new byte[1024];
                    // The coil write's code is returned after the break.
                    retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                        retVal = 0;
                    }
                    else
                    {
                        p.responseTime = respTime;
                        p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    }
                    #endregion
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }
        #endregion
        #region DIO API(Part II)
        /// <summary>
        /// GetPWMDIOStatus 從Host透過CIO裡所定義的通訊參數，詢問目前PWM功能DPWM、DI的狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取</param>
        ///<param name="pwmBitArr">[OUT]DPWM channel status bits。</param>
        ///<param name="diBitArr">[OUT]DI channel status bits。</param>
        /// <returns>回傳值</returns>
        public static short GetPWMDIOStatus(CIO io, ref CmdDebug p, byte[] pwmBitArr, byte[] diBitArr)
        {
            // retx and respTime come from the transport. Both bit arrays are filled from one DCON
            // reply or two Modbus reads.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before either branch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "@AADI" returns the PWM and DI states together. Other module types leave
                    // cmd1 empty.
                    cmd1 = string.Format("@{0:X2}DI", io.netAddress);
                }
                p.cmd = cmd1;
                if (io.isOffline)//使用離線資料
                {
                    // Offline the fixed reply "!010000" is used, so both fields are 00.
                    ret1 = "!010000";
                    retVal = 0;
                }
                else
                {
                    // Online the query's code becomes retVal.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                }
                if (retVal == 0)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    // Only '!' replies are parsed. Any other reply gives CIO_NotSupport.
                    if (ret1[0] == '!')
                    {
                        // The two hex digits at index 3 are the PWM states, spread into pwmBitArr
                        // over pwmCh channels.
                        UInt16 val = Convert.ToUInt16(ret1.Substring(3, 2), 16);
                        //轉換值到byteArr
                        Protocol.toBinary(val, io.module.pwmCh, pwmBitArr);
                        // The next two hex digits, at index 5, are the DI states for diBitArr, so
                        // "!01035A" gives PWM 0x03 and DI 0x5A.
                        val = Convert.ToUInt16(ret1.Substring(5, 2), 16);
                        //轉換值到byteArr
                        Protocol.toBinary(val, io.module.diCh, diBitArr);
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
                #endregion
            }
            else//Modbus Protocol
            {
                #region Set command string
                short func = 1;
                // Function 01 reads pwmCh coils from 0 for the PWM states.
                p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2}", io.netAddress, func, io.module.pwmCh);
                #endregion
                #region ModbusCmdExe
                byte[] cmdArr = Protocol.ModbusStrToByte(p.cmd);
                byte[] respArr = new byte[1024];
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // Only the first data byte is used, which holds up to eight PWM channels.
                    Protocol.toBinary(respArr[3], io.module.pwmCh, pwmBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
                #region Set command string
                func = 1;
                // A second read takes diCh coils from 0x0020 for the DI states.
                p.cmd = string.Format("{0:X2} {1:X2} 00 20 00 {2:X2}", io.netAddress, func, io.module.diCh);
                #endregion
                #region ModbusCmdExe
                cmdArr = Protocol.ModbusStrToByte(p.cmd);
                respArr = new byte[1024];
                // retVal is overwritten by this second read, so the method's result reflects the
                // DI read.
                retVal = IOAPI.doModbusCmd(io, p, (short)cmdArr.Length, cmdArr, ref retx, respArr, ref respTime);
                if (retVal == 0)
                {
                    // The DI states come from the first data byte, which covers up to eight
                    // inputs.
                    Protocol.toBinary(respArr[3], io.module.diCh, diBitArr);
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                    retVal = 0;
                }
                else
                {
                    p.responseTime = respTime;
                    p.rec = Protocol.ModbusByteToStr(respArr, retx);
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// EnableDICh 從Host透過CIO裡所定義的通訊參數，禁能DI channel,令其不可詢問與取出DI狀態以及Latch值。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取</param>
        ///<param name="ChStatus">Channel 狀態；0:OFF ； 1:ON。</param>
        /// <returns>回傳值</returns>
        public static short EnableDICh(CIO io, ref CmdDebug p, uint ChStatus)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;

            // Only the DCON protocols send anything. Modbus, ModbusTCP and other values return
            // NotSupprot.
            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    // Only IO_CUMM modules build a command. Other module types break out with 0.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        string cmd1 = string.Empty;
                        string ret1 = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                        {
                            // ChStatus is two hex digits after "D", so 0x0F on address 1 gives
                            // "$01D0F".
                            cmd1 = string.Format("${0:X2}D{1:X2}", io.netAddress, ChStatus);
                        }
                        p.cmd = cmd1;
                        // There is no offline check, so the request is sent whatever io.isOffline
                        // says.
                        retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                        if (retVal == 0)
                        {
                            p.responseTime = respTime;
                            p.rec = ret1;
                            // '!' is accepted. Any other first character gives CIO_NotSupport.
                            if (ret1[0] == '!')
                            {
                                retVal = 0;
                            }
                            else
                            {
                                retVal = (int)ErrorCode.CIO_NotSupport;
                            }
                        }
                        return retVal;
                    }
                    break;
                #endregion
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    // Modbus has no frame for this setting in this method.
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetEnableDICh 從Host透過CIO裡所定義的通訊參數，查詢DI channel使能狀態。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        ///<param name="ChBitArr">[OUT]channel 狀態。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取</param>
        /// <returns>回傳值</returns>
        public static short GetEnableDICh(CIO io, ref CmdDebug p, ref uint ChStatus, byte[] ChBitArr)
        {
            short retx = 0;
            short respTime = 0;
            // retVal starts as NotSupprot, so Modbus callers get that code without any request
            // being sent.
            short retVal = (int)ErrorCode.NotSupprot;

            if (io.useProtocol < 1)
            {
                #region Set command string
                string cmd1 = string.Empty;
                string ret1 = string.Empty;
                if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                {
                    // "$AAD" asks for the enable mask. Other module types leave cmd1 empty.
                    cmd1 = string.Format("${0:X2}D", io.netAddress);
                }
                p.cmd = cmd1;
                // There is no offline check, so the query is sent whatever io.isOffline says.
                retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                if (retVal == (int)ErrorCode.Normal)
                {
                    p.responseTime = respTime;
                    p.rec = ret1;
                    if (ret1[0] == '!')
                    {
                        // The two hex digits at index 3 are the mask, spread into ChBitArr over
                        // diCh channels, so "!010F" gives 0x0F.
                        ChStatus = Convert.ToUInt32(ret1.Substring(3, 2), 16);
                        Protocol.toBinary(ChStatus, io.module.diCh, ChBitArr);
                        retVal = 0;
                    }
                    else retVal = (int)ErrorCode.CIO_NotSupport;
                }
                #endregion
            }
            return retVal;
        }

        /// <summary>
        /// SetDIConnection 從Host透過CIO裡所定義的通訊參數，設DI接線式。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        ///<param name="enableFlag">0:使用常在型式接線方式；1:使用三線式接線方式。</param>
        /// <returns>回傳值</returns>
        public static short SetDIConnection(CIO io, ref CmdDebug p, short enableFlag)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before the switch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    string cmd1 = string.Empty;
                    string ret1 = string.Empty;
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        // Only the low bit of enableFlag is sent after "LC0", so 1 gives
                        // "$01LC01".
                        cmd1 = string.Format("${0:X2}LC0{1:X1}", io.netAddress, enableFlag & 0x01);
                    }
                    #endregion
                    p.cmd = cmd1;
                    // There is no offline check, so the command is sent whatever io.isOffline
                    // says.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // '!' gives Normal. Any other first character gives CIO_NotSupport.
                        if (ret1[0] == '!')
                        {
                            retVal = (int)ErrorCode.Normal;
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    UInt16 addr = 0;
                    addr = 0x0111;//273
                    // ModFun.modWriteSingleCoil writes coil 0x0111 as on when the low bit of
                    // enableFlag is 1.
                    retVal = ModFun.modWriteSingleCoil(io, ref p, addr, (enableFlag & 0x01) == 1);
                    if (retVal == 0)
                    {
                        retVal = (int)ErrorCode.Normal;
                    }
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetDIConnection 從Host透過CIO裡所定義的通訊參數，獲取DI接線方式。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        ///<param name="enableFlag">0:使用常在型式接線方式；1:使用三線式接線方式。</param>
        /// <returns>回傳值</returns>
        public static short GetDIConnection(CIO io, ref CmdDebug p, ref short enableFlag)
        {
            // retx and respTime come from the transport. enableFlag is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before the switch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    string cmd1 = string.Empty;
                    string ret1 = string.Empty;
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        // "$AALC1" asks for the wiring mode.
                        cmd1 = string.Format("${0:X2}LC1", io.netAddress);
                    }
                    #endregion
                    p.cmd = cmd1;
                    // There is no offline check, so the query is sent whatever io.isOffline says.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        if (ret1[0] == '!')
                        {
                            // The digit at index 3 is read as decimal, so "!011" gives 1.
                            enableFlag = Convert.ToInt16(ret1.Substring(3, 1));
                            retVal = (int)ErrorCode.Normal;
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    UInt16 addr = 0;
                    byte[] retBits = new byte[1];
                    addr = 0x0111;//273
                    // ModFun.modReadCoils is asked for coil 0x0111 into the one-entry retBits
                    // array.
                    retVal = ModFun.modReadCoils(io, ref p, 1, addr, 1, 1, retBits);
                    if (retVal == 0)
                    {
                        // The first entry becomes enableFlag.
                        enableFlag = retBits[0];
                        retVal = (int)ErrorCode.Normal;
                    }
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// SetONDelayTime 從Host透過CIO裡所定義的通訊參數，設True ON Delay Time。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        ///<param name="delayTime">DI True 延遲時間Delay Time：0~1000ms。</param>
        /// <returns>回傳值</returns>
        public static short SetONDelayTime(CIO io, ref CmdDebug p, short delayTime)
        {
            // retx and respTime come from the transport.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before the switch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    string cmd1 = string.Empty;
                    string ret1 = string.Empty;
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        // delayTime is printed as at least four decimal digits after "LC2", so 250
                        // gives "$01LC20250".
                        cmd1 = string.Format("${0:X2}LC2{1:D4}", io.netAddress, delayTime);
                    }
                    #endregion
                    p.cmd = cmd1;
                    // There is no offline check, so the command is sent whatever io.isOffline
                    // says.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        // '!' gives Normal. Any other first character gives CIO_NotSupport.
                        if (ret1[0] == '!')
                        {
                            retVal = (int)ErrorCode.Normal;
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    UInt16 addr = 0;
                    addr = 0x01F1;//497
                    // ModFun.modWriteInt writes delayTime to register 0x01F1.
                    retVal = ModFun.modWriteInt(io, ref p, addr, delayTime);
                    if (retVal == 0)
                    {
                        retVal = (int)ErrorCode.Normal;
                    }
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetONDelayTime 從Host透過CIO裡所定義的通訊參數，獲取True ON Delay Time。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        ///<param name="delayTime">[Out]DI True 延遲時間Delay Time：0~1000ms。</param>
        /// <returns>回傳值</returns>
        public static short GetONDelayTime(CIO io, ref CmdDebug p, ref short delayTime)
        {
            // retx and respTime come from the transport. delayTime is written only after a parsed
            // reply.
            short retx = 0;
            short respTime = 0;
            short retVal = 0;
            // p is marked as needing a response before the switch.
            p.cmdType = (int)DCONCmdType.Need_Response;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    #region Set command string
                    string cmd1 = string.Empty;
                    string ret1 = string.Empty;
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        // "$AALC3" asks for the delay.
                        cmd1 = string.Format("${0:X2}LC3", io.netAddress);
                    }
                    #endregion
                    p.cmd = cmd1;
                    // There is no offline check, so the query is sent whatever io.isOffline says.
                    retVal = IOAPI.doDCONCmd(io, p, ref retx, cmd1, ref ret1, ref respTime);
                    if (retVal == 0)
                    {
                        p.responseTime = respTime;
                        p.rec = ret1;
                        if (ret1[0] == '!')
                        {
                            // The four digits at index 3 are read as decimal, so "!010250" gives
                            // 250.
                            delayTime = Convert.ToInt16(ret1.Substring(3, 4));
                            retVal = (int)ErrorCode.Normal;
                        }
                        else
                        {
                            retVal = (int)ErrorCode.CIO_NotSupport;
                        }
                    }
                    break;
                case (int)useProtocol.Modbus:
                case (int)useProtocol.ModbusTCP:
                    UInt16 addr = 0;
                    // The buffer has 14 entries although one register is requested, and only
                    // coils[0] is used.
                    UInt16[] coils = new UInt16[14];
                    addr = 0x01F1;//497
                    // ModFun.modReadRegisters is asked with function code 0x03 for one register at
                    // 0x01F1.
                    retVal = ModFun.modReadRegisters(io, ref p, 0x03, addr, 1, coils);
                    if (retVal == 0)
                    {
                        // The first register becomes delayTime.
                        delayTime = (Int16)coils[0];
                        retVal = (int)ErrorCode.Normal;
                    }
                    break;
                default:
                    retVal = (int)ErrorCode.NotSupprot;
                    break;
            }
            return retVal;
        }


        /// <summary>
        /// DisablePowerOnValue 從Host透過CIO裡所定義的通訊參數，禁止圖控啟動時DIO模組實現power on value；
        /// 使用圖控開啟專案時，Host初始化Module會使DIO模組實現power on value，為避免重複在power on 時設定，
        /// 可將專案內所有DIO COM(com0,com1,com2,com3)根據COM所屬實際Port號相對應設定，則圖控在專案開啟時不會初始化DIO模組；
        /// 上述設定只有在電源開啟時有效。
        /// 注意：重新設定能開啟DIO模組；
        /// Module 須為 IO_SYS。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <returns>回傳值</returns>
        public static short DisablePowerOnValue(CIO io, ref CmdDebug p)
        {
            // retVal starts at -1, and that is what non-DCON protocols get back.
            short retVal = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd1 = string.Empty;
            string ret1 = string.Empty;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    // IO_CUMM modules are rejected with NotSupprot before any request. Only slot
                    // modules go on.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        return (int)ErrorCode.NotSupprot;
                    }

                    // The slot is one hex digit, so address 1 and slot 1 give "~01S15PC".
                    cmd1 = string.Format("~{0:X2}S{1:X1}5PC", io.netAddress, io.slotLocate);
                    p.cmd = cmd1;
                    // Protocols other than the ASCII ones leave retVal at -1.
                    retVal = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref ret1, ref respTime);

                    if (retVal == 0)
                    {
                        // '!' is accepted. Any other first character gives CIO_NotSupport.
                        if (ret1[0] == '!')
                            retVal = 0;
                        else
                            retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// GetPowerONStatus 從Host透過CIO裡所定義的通訊參數，查詢圖控是否禁止模組啟動時實現power on value。
        /// 注意：重新設定能開啟DIO模組；
        /// Module 須為 IO_SYS。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="S">[OUT]0:關閉禁能控制功能；1:開啟禁能控制功能。</param>
        /// <returns>回傳值</returns>
        public static short GetPowerONStatus(CIO io, ref CmdDebug p, ref short S)
        {
            // retVal starts at -1 for the protocols the switch does not handle.
            short retVal = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd1 = string.Empty;
            string ret1 = string.Empty;

            switch (io.useProtocol)
            {
                case (int)useProtocol.Default:
                case (int)useProtocol.DCON:
                    // IO_CUMM modules are rejected with NotSupprot before any request.
                    if (io.module.moduleType == (int)ModuleType.IO_CUMM)
                    {
                        return (int)ErrorCode.NotSupprot;
                    }

                    // The slot is one hex digit, so address 1 and slot 1 give "~01S14PS".
                    cmd1 = string.Format("~{0:X2}S{1:X1}4PS", io.netAddress, io.slotLocate);
                    p.cmd = cmd1;
                    // As in DisablePowerOnValue, the call's result is in retVal. Modbus returns -1
                    // and leaves S unchanged.
                    retVal = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref ret1, ref respTime);

                    if (retVal == 0)
                    {
                        if (ret1[0] == '!')
                        {
                            // The digit at index 3 is read as decimal, so "!011" sets S to 1.
                            S = Convert.ToInt16(ret1.Substring(3, 1));
                            retVal = 0;
                        }
                        else
                            retVal = (int)ErrorCode.CIO_NotSupport;
                    }
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// SetUIOConfig 從Host透過CIO裡所定義的通訊參數，設定U-DIO功能模式。。
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="UConfig">DIO Config。</param>
        /// <returns>回傳值</returns>
        public static short SetUIOConfig(CIO io, ref CmdDebug p, UInt16 UConfig)
        {
            // retVal starts at -1, but the request below always replaces it.
            short retVal = -1;
            short rlen = 0;
            short respTime = 0;
            string cmd1 = string.Empty;
            string ret1 = string.Empty;
            // IO_CUMM modules are rejected with NotSupprot. There is no protocol check, so slot
            // modules always go through doDCONCmd.
            if (io.module.moduleType == (int)ModuleType.IO_CUMM)
            {
                return (int)ErrorCode.NotSupprot;
            }

            // UConfig is four hex digits after "U", so address 2, slot 1 and 0x00F0 give
            // "#02S1U00F0".
            cmd1 = string.Format("#{0:X2}S{1:X1}U{2:X4}", io.netAddress, io.slotLocate, UConfig);
            p.cmd = cmd1;
            retVal = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref ret1, ref respTime);

            if (retVal == 0)
            {
                // '>' is accepted. Any other first character gives CIO_NotSupport.
                if (ret1[0] == '>')
                    retVal = 0;
                else
                    retVal = (int)ErrorCode.CIO_NotSupport;
            }

            return retVal;
        }

        /// <summary>
        /// GetUIOConfig 從Host透過CIO裡所定義的通訊參數，DI功能模式
        /// </summary>
        /// <param name="io">Host端定義通訊參數的CIO物件。</param>
        /// <param name="p">資料傳遞介面 純粹是從此API回傳通訊字串方便讀取。</param>
        /// <param name="UConfig">DIO Config。</param>
        /// <param name="UBitArr"></param>
        /// <returns>回傳值</returns>
        public static short GetUIOConfig(CIO io, ref CmdDebug p, ref UInt16 UConfig, Byte[] UBitArr)
        {
            short retVal = -1;
            short rlen = 0;
            short respTime = 0;
            short doByteLen = 0;
            string cmd1 = string.Empty;
            string ret1 = string.Empty;
            // toByte on the DO count sets how many hex digits hold the config, so 12 outputs give
            // 4 digits.
            doByteLen = toByte(io.module.doCh);
            // IO_CUMM modules are rejected with NotSupprot before any request.
            if (io.module.moduleType == (int)ModuleType.IO_CUMM)
            {
                return (int)ErrorCode.NotSupprot;
            }

            // "$AAS{slot}U2" asks for the config, and there is no protocol check.
            cmd1 = string.Format("${0:X2}S{1:X1}U2", io.netAddress, io.slotLocate);
            p.cmd = cmd1;
            retVal = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref ret1, ref respTime);

            if (retVal == 0)
            {
                if (ret1[0] == '!')
                {
                    // The config digits are parsed as hex, as SetUIOConfig sends them. Their width is 2*doByteLen.
                    UConfig = Convert.ToUInt16(ret1.Substring(3, doByteLen * 2), 16);
                    // The config bits are spread into UBitArr over the DO channel count, so 12
                    // outputs and "!0100F0" give 0x00F0.
                    Protocol.toBinary(UConfig, io.module.doCh, UBitArr);
                    retVal = 0;
                }
                else
                    retVal = (int)ErrorCode.CIO_NotSupport;
            }

            return retVal;
        }

        #endregion
    }
}
