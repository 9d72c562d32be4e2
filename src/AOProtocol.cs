/*
 * Builds, sends and parses the commands that write and read an analog output channel's value, its
 * power-on and safe values, its type code and slew rate, and its wiring status. Each method
 * branches on io.useProtocol. Below 1 it formats a text command from the module ID, channel count,
 * address and slot, and sends it through IOAPI.doDCONCmd. Otherwise it builds a spaced hex Modbus
 * frame for function 3, 6 or 70 and sends it through IOAPI.doModbusCmd. On the text path most
 * methods also write or read a named OffLineIO record when the module has a slot or is offline and
 * is not remote8K, and they skip the send when io.isOffline is set, so the stored record stands in
 * for the reply. Most methods leave the command, the reply text and the response time in the
 * CmdDebug p, which is shared with nested calls.
 */
using System;

namespace LANNOTRA {
    /// <summary>
    /// Holds no state of its own. Each method works only through the CIO it is given, the CmdDebug
    /// it updates, the OffLineIO records and the IOAPI send calls. It returns 0 on success, an
    /// ErrorCode value, or the literal 4 when a reply is too short to parse.
    /// </summary>
    public static class AOProtocol {
        /// <summary>
        /// Set single channel's analog output value
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="fValue">EU or %FSR</param>
        /// <param name="lValue">HEX</param>
        /// <returns></returns>
        public static Int16 Write_AO(CIO io, ref CmdDebug p, short chIndex, short fmt, float fValue, int lValue) {
            // rlen and resTime are filled by the IOAPI send call. errCode starts at 0, so on an
            // offline write the value left by the offline step is what decides the result.
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string val = string.Empty;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            string str1, str2;
            byte[] ucBuf, ucRec;
            short func;
            // A useProtocol below 1, such as -1 or 0, takes the text command branch. Any value of
            // 1 or more takes the Modbus branch further down.
            if(io.useProtocol < 1) {
                buf = string.Empty;
                msg = string.Empty;

                //------------------------------------------------------
                // Set Cmd
                //------------------------------------------------------
                if(io.module.moduleType == -1) {
                    // This branch is for IDs starting with "X". A non-negative value gets an
                    // explicit '+'. A negative value keeps the '-' that the custom format emits.
                    // For example, netAddress 1, chIndex 2 and 5.5 give "#012+05.500", and -5.5
                    // gives "#012-05.500".
                    if(io.module.ID.Substring(0, 1) == "X") {  										/* I-87000       */
                     
                        if (fValue >= 0) {
                            val = string.Format("+{0:00.000}", fValue);
                        } else {
                            val = string.Format("{0:00.000}", fValue);
                        }
                        buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                    } else if(io.module.ID.IndexOf("7016") >= 0) {   								/* I-7016M       */
                        if(fValue >= 0) {
                            val = string.Format("+{0:00.000}", fValue);
                        } else {
                            val = string.Format("{0:00.000}", fValue);
                        }
                        buf = string.Format("${0:X2}7{1}", io.netAddress, val);
                    } else {
                        // For the remaining IDs the command shape depends on how many output
                        // channels the module reports. A count of 3, or any count not listed,
                        // leaves buf empty.
                        switch(io.module.aoCh) {
                            case 4:                                                 				/* I-7024 Serial */
                                // For the exact ID "Z2024", fmt picks the value text and the
                                // address and channel are added once after the switch. An fmt
                                // outside 0 to 2 leaves val empty, so the command ends at the
                                // channel digit.
                                if (io.module.ID == "Z2024") {                                      /* I-Z2024 */
                                    switch (fmt) {
                                        case 0: {
                                                if (fValue >= 0) {
                                                    val = string.Format("+{0:00.000}", fValue);
                                                } else {
                                                    // Math.Abs with an explicit '-' gives negatives the
                                                    // same width as positives. For example, -5.5 becomes
                                                    // "-05.500", matching "+05.500" for 5.5.
                                                    val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                }
                                                break;
                                            }
                                        case 1: {
                                                // The %FSR form uses three integer digits and two
                                                // decimals. For example, 50 gives "+050.00" and
                                                // -12.5 gives "-012.50".
                                                if (fValue >= 0) val = string.Format("+{0:000.00}", fValue);
                                                else val = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                break;
                                            }
                                        case 2: {
                                                // The hex form prints lValue as at least four hex
                                                // digits with no mask. For example, 0x0ABC gives
                                                // "0ABC".
                                                val = string.Format("{0:X4}", lValue);
                                                break;
                                            }
                                    }
                                    buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                } else if (io.module.ID.IndexOf("7024C") >= 0 || io.module.ID.IndexOf("7024U") >= 0) {
                                    switch (fmt) {
                                        case 0: {
                                                if (fValue >= 0) val = string.Format("+{0:00.000}", fValue);
                                                else val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                                break;
                                            }
                                        case 1: {
                                                if (fValue >= 0) val = string.Format("+{0:000.00}", fValue);
                                                else val = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                                break;
                                            }
                                        case 2: {
                                                // The mask keeps the low 16 bits. For example,
                                                // lValue 0x12345 sends "2345", and 0x00FF sends
                                                // "00FF".
                                                buf = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, lValue & 0xFFFF);
                                                break;
                                            }
                                    }
                                } else {
                                    // Any other 4-channel module always gets the signed EU form,
                                    // whatever fmt says.
                                    if (fValue >= 0) {
                                        val = string.Format("+{0:00.000}", fValue);
                                    } else {
                                        val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                    }
                                    buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);       
                                }
                                break;
                            // Channel counts 2 and 8 share one set of rules. In EU mode the sign
                            // handling depends on the ID.
                            case 2:                                                                     /* I-7028        */
                            case 8:                                                                     /* I-87028       */
                                switch (fmt) {
                                    case 0: {
                                            // IDs containing 7028C get an explicit sign, as in
                                            // "#013+10.000" for channel 3 at address 1.
                                            if (io.module.ID.IndexOf("7028C") >= 0) {
                                                if (fValue >= 0) val = string.Format("+{0:00.000}", fValue);
                                                else val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                            } else  if ((io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87026")) {
                                                val = string.Format("{0:00.000}", fValue);
                                                buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                            } else {
                                                if (fValue >= 0) val = string.Format("+{0:00.000}", fValue);
                                                else val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                            }
                                            break;
                                        }
                                    // The %FSR form is the same for every 2- and 8-channel ID, for
                                    // example "#010+050.00" for channel 0 at 50 percent.
                                    case 1: {
                                            if (fValue >= 0) val = string.Format("+{0:000.00}", fValue);
                                            else val = string.Format("-{0:000.00}", Math.Abs(fValue));
                                            buf = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, val);
                                            break;
                                        }
                                    case 2: {
                                            // In 12-bit mode the mask keeps three hex digits. For
                                            // example, 0x1ABC gives "ABC". In 16-bit mode 0x1ABC
                                            // gives "1ABC". An ID like "87022" takes the 12-bit
                                            // branch because it contains "22".
                                            if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87028C")           // if 12 bits I/O
                                                buf = string.Format("#{0:X2}{1:X1}{2:X3}", io.netAddress, chIndex, lValue & 0xFFF);
                                            else                                                        // if 16 bits I/O
                                                buf = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, lValue & 0xFFFF);
                                            break;
                                        }
                                }
                                break;
                            // Single-channel modules: an ID containing 7021 puts no channel digit
                            // in the command, and LC221 and tDA1P1R1 always send a fixed '0' as
                            // the channel. Any other single-channel ID leaves buf empty.
                            case 1:                                                                     /* I-7021        */
                                if (io.module.ID.IndexOf("7021") >= 0) {                                    /* I-7021        */
                                    switch (fmt) {
                                        case 0: {
                                                // EU values for this ID get no '+'. For example,
                                                // address 1 and 4.25 give "#0104.250".
                                                val = string.Format("{0:00.000}", fValue);
                                                buf = string.Format("#{0:X2}{1}", io.netAddress, val);
                                                break;
                                            }
                                        case 1: {
                                                if (fValue >= 0) val = string.Format("+{0:000.00}", fValue);
                                                else val = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}{1}", io.netAddress, val);
                                                break;
                                            }
                                        case 2: {
                                                // The hex form is masked to 12 bits. For example,
                                                // lValue 0x0FFF gives "#01FFF" at address 1.
                                                buf = string.Format("#{0:X2}{1:X3}", io.netAddress, lValue & 0xFFF);
                                                break;
                                            }
                                    }
                                } else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") {
                                    switch (fmt) {
                                        case 0: {
                                                if (fValue >= 0) val = string.Format("+{0:00.000}", fValue);
                                                else val = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                // The fixed '0' stands where other modules put
                                                // chIndex. For example, address 1 and 5.5 give
                                                // "#010+05.500".
                                                buf = string.Format("#{0:X2}0{1}", io.netAddress, val);
                                                break;
                                            }
                                        case 1: {
                                                if (fValue >= 0) val = string.Format("+{0:000.00}", fValue);
                                                else val = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                buf = string.Format("#{0:X2}0{1}", io.netAddress, val);
                                                break;
                                            }
                                        case 2: {
                                                // The hex form here keeps 16 bits. For example,
                                                // 0x8000 gives "#0108000".
                                                buf = string.Format("#{0:X2}0{1:X4}", io.netAddress, lValue & 0xFFFF);
                                                break;
                                            }
                                    }
                                }
                                break;
                            // A count of 3 builds nothing, so p.cmd is set to an empty string.
                            case 3:
                                break;
                        }
                    }
                } else {
                    // Slot modules always use the %FSR-style width (three digits, two decimals),
                    // whatever fmt says.
                    if (fValue >= 0) {
                        val = string.Format("+{0:000.00}", fValue);
                    } else {
                        val = string.Format("-{0:000.00}", Math.Abs(fValue));
                    }
                    // For example, netAddress 1, slot 2, channel 3 and 50 give "#01S2C3+050.00".
                    buf = string.Format("#{0:X2}S{1:X1}C{2:X1}{3}", io.netAddress, io.slotLocate, chIndex, val);
                }
                // p.cmd is set before the offline step because both the offline record and the
                // send read the command text.
                p.cmd = buf;
                //------------------------------------------------------
                // Set Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {                   
                    // OffLineIO.SetCmd sets cmd by reference. A negative result is mapped to
                    // ConfigFile_GetError.
                    cmd = -1;                               /* temp output                */
                    str1 = string.Empty;
                    str2 = string.Empty;

                    //offline output
                    if(io.module.ID.IndexOf("7016") >= 0) { 										/* I-7016M Excitation */
                        // Substring(3) drops the first character and the two address digits, so
                        // "$0A7+02.500" is stored as "7+02.500". The record's prefix is the hex
                        // code of the command's first character.
                        str1 = buf.Substring(3);
                        str2 = "EXCITATION_AO";
                        msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte(buf[0])), str2, str1);
                        if(cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError; else errCode = 0;
                    } else {
                        // Other modules store nothing for a live output write. The reply is preset
                        // to ">", so an offline call passes the reply check below.
                        msg = ">";
                        errCode = 0;
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if(!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                // When online, the result of the send replaces the offline errCode and msg holds
                // the module's reply. Either way, success requires a first character of '>' or
                // '!'.
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if((msg[0] == '>') || (msg[0] == '!')) {
                        // A '!' reply while io.wdtTimeout is set raises a Cautious config event
                        // before the method returns 0. A '>' reply returns 0 with no event.
                        if((msg[0] == '!') && io.wdtTimeout == true) {
                            EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        return 0;
                    } else {
                        // Any other leading character, such as '?', is reported as CIO_NotSupport.
                        // p.rec still keeps the reply.
                        return (short)ErrorCode.CIO_NotSupport;
                    }
                } else {
                    return errCode;
                }
            } else {
                // The Modbus function code is 6, which is written into the command as its
                // second byte.
                func = 6;
                // These modules have no channel field: the value goes to register 0x20 as
                // thousandths. For example, 2.5 becomes 2500, and 2500/256 = 9 and 2500 % 256 =
                // 196, so address 1 sends "01 06 00 20 09 C4".
                if(io.module.ID.IndexOf("7016") >= 0) {               							/* I-7016M       */
                    p.cmd = string.Format("{0:X2} {1:X2} 00 20 {2:X2} {3:X2}", io.netAddress, func, (short)(fValue * 1000 / 256), (short)(fValue * 1000) % 256);
                } else {
                    if (fmt != 2) {
                        // In EU and %FSR mode the float is truncated to an unsigned 16-bit register value
                        // and split high/low. For example, 1000.7 gives 1000, which is 0x03 0xE8.
                        // The fractional part is lost.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, chIndex, (ushort)(fValue / 256), (ushort)(fValue) % 256);
                    } else {
                        // The 16-bit value is sent as its high and low byte.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, chIndex, (lValue >> 8) & 0xFF, lValue & 0xFF);
                    }
                }

                // The spaced hex text becomes the request bytes, and their count is passed as the
                // frame length. ucRec then receives the reply.
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                // ucRec is a 1024-byte buffer that the Modbus call fills. rlen is passed into
                // ModbusByteToStr when the reply is turned into text.
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                // The Modbus path does not check the reply's content. A zero errCode counts as
                // success, and the WDT event is raised whenever io.wdtTimeout is set. On failure,
                // p still gets the reply text and the time.
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    if (io.wdtTimeout) EventCenter.ConfigEvent((int)ConfigEventLevel.Cautious, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
                return errCode;
            }
        }

        /// <summary>
        /// Get single channel's analog output value
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="fValue">EU or %FSR</param>
        /// <param name="lValue">HEX</param>
        /// <returns></returns>
        public static Int16 Read_AO(CIO io, ref CmdDebug p, short chIndex, short fmt, ref float fValue, ref int lValue) {
            // p.cmdType is set to -1 at entry. Callers that follow this read with a Modbus write
            // set it back themselves.
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            p.cmdType = -1;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            String str, body;
            short func;
            byte[] ucBuf, ucRec;

            if(io.useProtocol < 1) {
                //------------------------------------------------------
                // Get Cmd
                //------------------------------------------------------
                buf = string.Empty;
                msg = string.Empty;
                // A negative moduleType picks the command from the channel counts and the ID.
                // Otherwise the slot form is used.
                if(io.module.moduleType < 0) {
                    // A module that also has analog inputs and is not one of the listed IDs, nor
                    // one starting with "X", is read with "$AA6" and no channel. For example,
                    // address 1 gives "$016".
                    if((io.module.aiCh > 0) && (io.module.ID != "87026P") && (io.module.ID != "Z2026") && (io.module.ID != "ZT-2026") && (io.module.ID.Substring(0, 1) != "X")) { /* I-8xxx Basic */
                        buf = string.Format("${0:X2}6", io.netAddress);
                    } else {
                        // Single-channel modules are read with "$AA8", except LC221 and tDA1P1R1,
                        // which add a '0' channel. For example, address 1 gives "$018" or "$0180".
                        if(io.module.aoCh == 1) {                               /* I-7021 I-7024 */
                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") buf = string.Format("${0:X2}80", io.netAddress); else buf = string.Format("${0:X2}8", io.netAddress);
                        } else {
                            // Multi-channel modules add the channel as one hex digit. For example,
                            // address 1 and channel 2 give "$0182".
                            buf = string.Format("${0:X2}8{1:X1}", io.netAddress, chIndex);
                        }
                    }
                } else {
                    // For example, netAddress 1, slot 2 and channel 3 give "$01S2C36".
                    buf = string.Format("${0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = buf;
                //------------------------------------------------------
                // Get Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {
                    // Offline and slot reads answer from a stored record. An ID containing 7016
                    // uses the EXCITATION_AO record. Others use the channel's power-on record,
                    // such as "CH2_AO_POWER_ON_VALUE_EEP" for channel 2.
                    cmd = -1;                               /* temp output                */
                    if(io.module.ID.IndexOf("7016") >= 0) { 										/* I-7016M Excitation */
                        msg = OffLineIO.GetCmd(io.slotLocate, "EXCITATION_AO", ref cmd);
                    } else {
                        msg = OffLineIO.GetCmd(io.slotLocate, "CH" + chIndex.ToString() + "_AO_POWER_ON_VALUE_EEP", ref cmd);
                    }
                    // An empty record or a negative cmd gives ConfigFile_GetError. When online,
                    // the send below overwrites both errCode and msg anyway.
                    if(msg == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else {
                        // The reply's first character is rebuilt from the two hex digits that end
                        // one character before the record's end. The body drops the first 5 and
                        // the last 3 characters. For example, a 15-character record yields a
                        // 7-character body starting at position 5.
                        str = Convert.ToChar(Convert.ToByte(msg.Substring(msg.Length - 3, 2), 16)).ToString();
                        body = string.Empty;
                        if(io.module.ID.IndexOf("7016") >= 0) 							    		/* I-7016M Excitation */
                            body = msg.Substring(3, 7);
                        else
                            body = msg.Substring(5, msg.Length - 8);
                        // The rebuilt text has the shape of a live reply: a lead character, two
                        // address digits, then the value from position 3. That is exactly where
                        // the parse below starts.
                        msg = string.Format("{0}{1:X2}{2}", str, io.netAddress, body);
                        errCode = 0;
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) {
                    errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                }
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    // Only a reply starting with '!' is parsed. A reply of fewer than 5 characters
                    // in hex mode, or fewer than 7 otherwise, returns 4, with p.rec already
                    // holding the reply.
                    if(msg[0] == '!') {
                        if(fmt == 2) {
                            if(msg.Length < 5) return 4;
                            // The hex reply is parsed as a signed 16-bit value, so a reading of
                            // 8000 or more comes out negative.
                            lValue = Convert.ToInt16(msg.Substring(3), 16);
                        } else {
                            if(msg.Length < 7) return 4;
                            // Parses everything after the address with the current culture's
                            // number format. For example, "!01+05.500" gives 5.5.
                            fValue = Convert.ToSingle(msg.Substring(3));
                        }
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                // Function 3 reads one register. A module with inputs reads register 0x20. Others
                // read 64 + chIndex. For example, address 1 and channel 1 send "01 03 00 41 00
                // 01".
                func = 3;
                if (io.module.aiCh > 0) p.cmd = string.Format("{0:X2} {1:X2} 00 20 00 01", io.netAddress, func); else p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, func, 64 + chIndex);
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    if(fmt == 2) {
                        // The register's two data bytes follow the reply's address, function and
                        // byte-count bytes, high byte first. For example, 0x03 and 0xE8 give 1000.
                        // fValue receives this raw count unscaled, as 1000.0.
                        lValue = (ucRec[3] * 256) + (ucRec[4]);
                    } else {
                        fValue = (ucRec[3] * 256) + (ucRec[4]);
                    }
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
            }
            return errCode;
        }

        /// <summary>
        /// Get last output value of analog channel
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="fValue">EU or %FSR</param>
        /// <param name="lValue">HEX</param>
        /// <returns></returns>
        public static Int16 Read_LastAO(CIO io, ref CmdDebug p, short chIndex, short fmt, ref float fValue, ref int lValue) {
            // Reads the last output value that the module reports. On Modbus this is the reading
            // that SetPowerOn_AO and SetSafeValue_AO write back as the power-on or safe value.
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            p.cmdType = -1;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            String str, body;
            short func;
            byte[] ucBuf, ucRec;

            if(io.useProtocol < 1) {
                //------------------------------------------------------
                // Get Cmd
                //------------------------------------------------------
                buf = string.Empty;
                msg = string.Empty;
                // Only a negative moduleType builds a command here. For other types buf stays
                // empty.
                if(io.module.moduleType < 0) {
                    // Single-channel modules use "$AA6", or "$AA60" for LC221 and tDA1P1R1.
                    // Multi-channel modules add the channel. For example, address 1 and channel 3
                    // give "$0163".
                    if(io.module.aoCh == 1) {                               /* I-7021 I-7024 */
                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") buf = string.Format("${0:X2}60", io.netAddress); else buf = string.Format("${0:X2}6", io.netAddress);
                    } else {
                        buf = string.Format("${0:X2}6{1:X1}", io.netAddress, chIndex);
                    }
                }
                p.cmd = buf;
                //------------------------------------------------------
                // Get Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) {
                    // Offline, this reads the same per-channel power-on record as Read_AO. The
                    // reply is rebuilt the same way, with a lead character from the hex digits
                    // near the end and a body from position 5.
                    cmd = -1;                               /* temp output                */
                    msg = OffLineIO.GetCmd(io.slotLocate, "CH" + chIndex.ToString() + "_AO_POWER_ON_VALUE_EEP", ref cmd);
                    if(msg == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else {
                        str = Convert.ToChar(Convert.ToByte(msg.Substring(msg.Length - 3, 2), 16)).ToString();
                        body = msg.Substring(5, msg.Length - 8);
                        msg = string.Format("{0}{1:X2}{2}", str, io.netAddress, body);
                        errCode = 0;
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    // The parsing rules match Read_AO: '!' is required, short replies return 4,
                    // and hex text is read as a signed 16-bit value.
                    if(msg[0] == '!') {
                        if(fmt == 2) {
                            if(msg.Length < 5) return 4;
                            lValue = Convert.ToInt16(msg.Substring(3), 16);
                        } else {
                            if(msg.Length < 7) return 4;
                            fValue = Convert.ToSingle(msg.Substring(3));
                        }
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                func = 3;
                // The register number is chIndex itself. For example, address 1 and channel 3 send
                // "01 03 00 03 00 01".
                p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, func, chIndex);
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    if(fmt == 2) {
                        // High byte first, unscaled. For example, bytes 0x07 and 0xD0 give 2000.
                        lValue = (ucRec[3] * 256) + (ucRec[4]);
                    } else {
                        fValue = (ucRec[3] * 256) + (ucRec[4]);
                    }
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
            }
            return errCode;
        }

        /// <summary>
        /// Get analog wiring status
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="ChStatus">Channel Value Index</param>
        /// <param name="ChBitArr">binary buffer storage, size like module multiply 4, byte type</param>
        /// <returns></returns>
        public static Int16 GetChWiringStatus(CIO io, ref CmdDebug p, ref uint ChStatus, byte[] ChBitArr) {
            // Reads the wiring status over the text protocol and expands it into one byte per
            // channel in ChBitArr. Modbus is not supported and returns error 13.
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            p.cmdType = -1;
            // A useProtocol of -1 or 0 takes the text path, and 1 or 3 returns NotSupprot. Any
            // other value matches no case, sends nothing and returns 0.
            switch(io.useProtocol) {
                case -1:
                case 0: {
                        string buf = string.Empty, msg = string.Empty;
                        if(io.module.moduleType == -1) {
                            // For example, address 1 gives "$01B", and in slot form slot 2 gives
                            // "$01S2B".
                            buf = string.Format("${0:X2}B", io.netAddress);
                        } else {
                            buf = string.Format("${0:X2}S{1:X1}B", io.netAddress, io.slotLocate);
                        }
                        p.cmd = buf;
                        errCode = IOAPI.doDCONCmd(io, p, ref rlen, buf, ref msg, ref resTime);
                        if(errCode == 0) {
                            p.responseTime = resTime;
                            p.rec = msg;
                            if(msg[0] == '!') {
                                // Only the two hex digits after the address are read, so at most 8
                                // status bits are seen. For example, "!010F" gives 15, or bits 0
                                // to 3 set.
                                ChStatus = (uint)Convert.ToInt16(msg.Substring(3, 2), 16);
                                // The status bits and the module's output channel count go to
                                // Protocol.toBinary, which fills the caller's array.
                                Protocol.toBinary(ChStatus, io.module.aoCh, ChBitArr);
                                errCode = 0;
                            } else errCode = (short)ErrorCode.CIO_NotSupport;
                        }
                    }
                    break;
                case 1:
                case 3:
                    errCode = (short)ErrorCode.NotSupprot;
                    break;

            }
            return errCode;
        }

        /// <summary>
        /// Read analog channel wire status
        /// </summary>
        /// <param name="io">CIO Class</param> 
        /// <param name="p">CmdDebug Class</param>
        /// <param name="status">Wire Status String</param>
        /// <param name="bitArr">Convert Status to bit Array</param>
        /// <returns></returns>
        public static Int16 Read_AOLineStatus(CIO io, ref CmdDebug p, ref Int16 status, byte[] bitArr) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            p.cmdType = -1;

            if(io.useProtocol < 1) {
                string buf = string.Empty, msg = string.Empty;
                // Only moduleType -1 builds "$AAB". For other types the command text stays empty.
                if(io.module.moduleType == -1) {
                    buf = string.Format("${0:X2}B", io.netAddress);
                }
                p.cmd = buf;
                errCode = IOAPI.doDCONCmd(io, p, ref rlen, buf, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg[0] == '!') {
                        // Unlike GetChWiringStatus, this parses all text after the address as a
                        // signed 16-bit hex value. For example, "!0103" gives 3, and "!01FFFF"
                        // gives -1.
                        status = Convert.ToInt16(msg.Substring(3), 16);
                        Protocol.toBinary((uint)status, io.module.aoCh, bitArr);
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                // Every useProtocol of 1 or more returns NotSupprot without sending anything.
                errCode = (short)ErrorCode.NotSupprot;
            }
            return errCode;
        }

        /// <summary>
        /// Set Power On output value
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="hValue">hex value to set.</param>
        /// <param name="fValue">float value to set.</param>
        /// <returns></returns>
        public static Int16 SetPowerOn_AO(CIO io, ref CmdDebug p, Int16 fmt, Int16 chIndex, Int16 hValue, Single fValue) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            string str1, str2;
            Int16 func;
            Int16 retLast;
            byte[] ucBuf, ucRec;

            if(io.useProtocol < 1) {
                buf = string.Empty;
                msg = string.Empty;
                // The text command carries no value. The value only reaches the offline records
                // built below. An ID containing 7016 sends "$AAS". Single-channel modules send
                // "$AA4" (or "$AA40"), and multi-channel modules add a channel digit, such as
                // "$0142".
                if(io.module.moduleType == -1) {
                    if(io.module.ID.IndexOf("7016") >= 0) { 										/* I-7016M Excitation */
                        buf = string.Format("${0:X2}S", io.netAddress);
                    } else {
                        switch(io.module.aoCh) {
                            case 1:                                                                                 /* I-7021 I-7024 */
                                if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") buf = string.Format("${0:X2}40", io.netAddress); else buf = string.Format("${0:X2}4", io.netAddress);
                                break;
                            case 2: case 4: case 8:
                                buf = string.Format("${0:X2}4{1:X1}", io.netAddress, chIndex);
                                break;
                            case 3:
                                break;
                        }
                    }
                } else {
                    // The slot form uses the command code '4'. For example, "$01S2C34" for slot 2
                    // and channel 3.
                    buf = string.Format("${0:X2}S{1:X1}C{2:X1}4", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = buf;
                //------------------------------------------------------
                // Set Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {

                    // str1 is the record body and always starts with the channel digit, except for
                    // some single-channel IDs. For an ID containing 7016 the EU value gets '+'
                    // when non-negative, so channel 0 at 2.5 gives "0+02.500".
                    cmd = -1;                               /* temp output                */
                    str1 = string.Empty;
                    str2 = string.Empty;
                    if(io.module.ID.IndexOf("7016") >= 0) { 										/* I-7016M Excitation */
                        if(fValue >= 0) {
                            str1 = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                        } else {
                            str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                        }
                    } else {
                        switch(io.module.aoCh) {
                            case 2: case 4: case 8:
                                switch(fmt) {
                                    case 0: {
                                            // These are the same sign rules as Write_AO's EU mode.
                                            // IDs containing "22", and exactly "87026", get no
                                            // '+'. For example, channel 1 at 5.5 gives "105.500"
                                            // for those, and "1+05.500" for other IDs.
                                            if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87026") {
                                                str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                            } else {
                                                if (fValue >= 0) {
                                                    str1 = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                                                } else {
                                                    str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                                }
                                            }
                                            break;
                                        }
                                    case 1: {
                                            // The %FSR offline value gets a '+' prefix, and a
                                            // negative one its own '-'.
                                            str1 = string.Format("{0:X1}{1:+000.00;-000.00}", chIndex, fValue);
                                            break;
                                        }
                                    case 2: {
                                            // 87028C keeps 12 bits and 87024C keeps 16 bits. Other
                                            // IDs decide by "22". For example, channel 1 and
                                            // hValue 0x1ABC give "1ABC" for 87028C and "11ABC" for
                                            // 87024C.
                                            if (io.module.ID == "87028C" || io.module.ID == "87024C") {
                                                if (io.module.ID == "87028C")
                                                    str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);        // PO output 12bit hex for 87028C
                                                else
                                                    str1 = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);       // PO output 16bit hex for 87024C
                                            } else {
                                                if (io.module.ID.IndexOf("22") >= 0)                                          // if 12 bits I/O
                                                    str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);
                                                else                                                    // if 16 bits I/O
                                                    str1 = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                            }
                                            break;
                                        }
                                }
                                break;
                            case 1:                                                                                 /* I-7021 I-7024 */
                                switch(fmt) {
                                    case 0: {
                                            // Single-channel EU text depends on the exact ID.
                                            // "7021" has no sign, "7021A" gets '+' when
                                            // non-negative, and LC221 or tDA1P1R1 add the channel
                                            // digit. Any other ID leaves str1 empty.
                                            if (io.module.ID == "7021") {                                               /* I-7021       */
                                                str1 = string.Format("{0:00.000}", fValue);
                                            } else if(io.module.ID == "7021A") {                                        /* I-7021A      */
                                                if (fValue >= 0) {
                                                    str1 = string.Format("+{0:00.000}", fValue);
                                                } else {
                                                    str1 = string.Format("{0:00.000}", fValue);
                                                }
                                            } else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") {         /* I-7021.7024C */
                                                str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                            }
                                            break;
                                        }
                                        case 1: {
                                            // The "+000.00;-000.00" section format signs both
                                            // cases. For example, 50 gives "+050.00" and -12.5
                                            // gives "-012.50", with a channel digit in front only
                                            // for LC221 and tDA1P1R1.
                                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")                  /* I-7021.7024C */
                                                str1 = string.Format("{0:X1}{1:+000.00;-000.00}", chIndex, fValue);
                                            else
                                                str1 = string.Format("{0:+000.00;-000.00}", fValue);
                                            break;
                                        }
                                        case 2: {
                                            // Single-channel hex is always 12 bits. For example,
                                            // 0x0ABC gives "ABC", or "0ABC" with the channel digit
                                            // for LC221 and tDA1P1R1.
                                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                                str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);          /* I-7021.7024C */
                                            else {
                                                str1 = string.Format("{0:X3}", hValue & 0xFFF);                         /* I-7021       */
                                            }
                                            break;
                                        }
                                }
                                break;
                            case 3:
                                break;
                        }
                    }
                    // The exact ID "87016" stores no record and presets the reply. Other
                    // single-channel modules store only the CH0-style FOR_POWER record, and
                    // multi-channel modules store two or three records.
                    str2 = string.Empty;
                    if(io.module.ID == "87016") {                  /* I-7016M Excitation */
                        str2 = "AO_POWER_ON_VALUE";
                        msg = "!01";
                    } else {
                        // Every record written here has the hex code of '#' as its prefix and the
                        // same body str1. The EEP record further down differs: it takes '~' as
                        // prefix and "6P" before the body.
                        if(io.module.aoCh == 1) {                  /* I-7021 I-7024 */
                            str2 = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                        } else {
                            // cmd is shared by these SetCmd calls, so the check after them sees
                            // only the value left by the last call that ran.
                            str2 = string.Format("CH{0}_COMPARE_AO_POWER_VALUE", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                            str2 = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                            // The EEP power-on record is written only for IDs outside this list.
                            // GetPowerOn_AO and the safe-value methods use the same ID list to
                            // decide whether an EEP record exists.
                            if (io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R" && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024") {
                                str2 = string.Format("CH{0}_AO_POWER_ON_VALUE_EEP", chIndex);
                                msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('~')), str2, "6P" + str1);
                            }
                        }
                    }
                    // The preset "!01" lets an offline call pass the '!' check below. When online,
                    // the send replaces it with the module's real reply.
                    msg = "!01";
                    if(cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else errCode = 0;
                }

                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg.Substring(0, 1) == "!") {
                        return 0;
                    } else {
                        return (short)ErrorCode.CIO_NotSupport;
                    }
                } else {
                    return errCode;
                }
            } else {
                // Only 7016M/LC221/tDA1P1R1/7021A/87026/ZT-2026/Z2026/7024-87024 Module is suitable to read and set power on value via modbus protocol!
                func = 6;
                // The value written on this path is the one just read back from the module, not
                // the value passed in. Read_AO and Read_LastAO overwrite p.cmd, p.rec and
                // p.cmdType along the way.
                int lValue = 0;
                float fValue2 = 0;
                retLast = 0;
                // Modules containing 7016 read the current value through Read_AO with channel -1
                // in EU format, then write it to register 0xC0. For example, 1000 at address 1
                // sends "01 06 00 C0 03 E8".
                if(io.module.ID.IndexOf("7016") >= 0) {               							/* I-7016M       */
                    retLast = AOProtocol.Read_AO(io, ref p, -1, 0, ref fValue2, ref lValue);
                    p.cmd = string.Format("{0:X2} {1:X2} 00 C0 {2:X2} {3:X2}", io.netAddress, func, (ushort)fValue2 / 256, (ushort)fValue2 % 256);
                } else {
                    // Other modules read the last output value and write it to register 192 +
                    // chIndex. For example, channel 2 gives register 0xC2, and 1000.7 is truncated
                    // to 1000, sent as "03 E8".
                    retLast = AOProtocol.Read_LastAO(io, ref p, chIndex, fmt, ref fValue2, ref lValue);

                    if(fmt != 2) {
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 192 + chIndex, (ushort)(fValue2) / 256, (ushort)fValue2 % 256);
                    } else {
                        // The hex value is split into high and low bytes. For example, lValue
                        // 0x1234 sends "12 34".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 192 + chIndex, (lValue >> 8) & 0xFF, lValue & 0xFF);
                    }
                }
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                // The reads above leave p.cmdType at -1, so it is set to 0 here, right before the
                // write is sent.
                p.cmdType = 0;
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
                // Only the write's result is returned. The earlier read's result stays in retLast.
                return errCode;
            }
        }

        /// <summary>
        /// Get Power On output value
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="fValue">float value</param>
        /// <param name="lValue">hex value</param>
        /// <returns></returns>
        public static Int16 GetPowerOn_AO(CIO io, ref CmdDebug p, Int16 fmt, Int16 chIndex, ref Single fValue, ref Int32 lValue) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            p.cmdType = -1;

            if(io.useProtocol < 1) {
                string buf = string.Empty, msg = string.Empty;
                int cmd;
                if(io.module.moduleType == -1) {
                    // The listed IDs are read with "~AA7N" and all others with "$AA7N". For
                    // example, address 1 and channel 2 give "~0172" or "$0172". A moduleType other
                    // than -1 leaves the command empty.
                    if((io.module.ID.IndexOf("87028C") >= 0) || (io.module.ID == "87024C") || (io.module.ID == "87028V") || (io.module.ID == "87028V2") || (io.module.ID == "87026") || (io.module.ID.IndexOf("7022") >= 0)) {
                        buf = string.Format("~{0:X2}7{1:X1}", io.netAddress, chIndex);      
                    } else {
                        buf = string.Format("${0:X2}7{1:X}", io.netAddress, chIndex);       /* For H/W Mode         */
                    }
                } else {

                }
                p.cmd = buf;
                //------------------------------------------------------
                // Get Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    && !io.module.remote8K                  /* Not for remote module      */
                  ) {
                    // Offline and slot reads answer from the FOR_POWER record. Single-channel
                    // modules always use the CH0 record, and multi-channel modules use the one for
                    // chIndex.
                    cmd = -1;                               /* temp output                */
                    string str1 = string.Empty, msg1 = string.Empty;
                    string str2 = string.Empty, msg2 = string.Empty;
                    if(io.module.aoCh == 1) {               /* I-7021 I-7024 */
                        str1 = string.Format("CH0_AO_FOR_POWER");
                        str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                        if(str2 == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                        else {
                            msg2 = "!";
                            // The single-channel record loses 2 leading and 3 trailing characters.
                            // For example, a 10-character record leaves 5 characters from position
                            // 2.
                            msg1 = str2.Substring(2, str2.Length - 5);
                            msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                            errCode = 0;
                        }
                    } else {
                        str1 = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                        str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                        if(str2 == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                        else {
                            msg2 = "!";
                            // The multi-channel record loses 3 leading and 3 trailing characters,
                            // dropping one more leading character than the single-channel case, so
                            // a 12-character record leaves 6 characters from position 3.
                            msg1 = str2.Substring(3, str2.Length - 6);
                            msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                            errCode = 0;
                        }
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) {
                    errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                }
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg[0] == '!') {
                        switch(fmt) {
                            case 0:
                            case 1:
                                // EU and %FSR replies must be exactly 10 characters. For example,
                                // "!01+05.500" or "!01+100.00" give 5.5 or 100. An fmt outside 0
                                // to 2 parses nothing but still counts as success.
                                if (msg.Length != 10) return 4;
                                fValue = Convert.ToSingle(msg.Substring(3));
                                break;
                            case 2:

                                // Hex replies longer than 8 characters or shorter than 5 are
                                // rejected. The 7022 and 87028C read three hex digits, and other
                                // modules read four.
                                if (msg.Length > 8 || msg.Length < 5) return 4;
                                // For example, "!010FFF" gives 4095 from four digits, and for 7022
                                // modules "!01FFF" gives 4095 from three digits.
                                if(io.module.ID.IndexOf("7022") >= 0 || io.module.ID == "87028C") lValue = Convert.ToInt16(msg.Substring(3, 3), 16);
                                else                    lValue = Convert.ToInt16(msg.Substring(3, 4), 16);
                                break;
                        }

                        /* Write Back into OffLine Data, and not for remote module */
                        if(io.slotLocate >= 0 && (!io.module.remote8K)) {
                            cmd = -1;                           /* temp output                */
                            string str1 = string.Empty;
                            string valueBuf = msg.Substring(3);
                            string outBuf = string.Empty;
                            string str2 = string.Empty;
                            if(io.module.aoCh == 1) {           /* I-7021 I-7024 */
                                str1 = string.Format("CH0_AO_FOR_POWER");
                                // GetCmd is called for the cmd it sets, which UpdateCmd then
                                // takes. The text it returns is replaced by the new record, made
                                // of a fixed prefix, the value text and a fixed suffix.
                                outBuf = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);            /* old cmd          0x230020C21F     */
                                outBuf = "230" + valueBuf + "3EF";
                                str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, outBuf);
                            } else {

                            /* For Common AO */

                                str1 = string.Format("CH{0}_COMPARE_AO_POWER_VALUE", chIndex);            /* old cmd          0x230020C21F     */
                                outBuf = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                // The COMPARE record gets the value without a channel digit. The
                                // FOR_POWER record written at the end has chIndex inserted before
                                // the value.
                                outBuf = "23" + valueBuf + "3EF";
                                str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, outBuf);

                                cmd = -1;                           /* temp output                */
                                // The EEP record is rewritten only for IDs outside the list,
                                // matching the IDs that SetPowerOn_AO writes it for.
                                if(io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R" && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024") {
                                    str1 = string.Format("CH{0}_AO_POWER_ON_VALUE_EEP", chIndex);
                                    outBuf = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                    outBuf = "7E6P" + chIndex.ToString() + valueBuf + "21P";       //old cmd          0x6450+03FC840P
                                    str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, outBuf);
                                }

                                // cmd is reset to -1 before each lookup, so a failed lookup cannot
                                // reuse the previous record's cmd.
                                cmd = -1;                           /* temp output                */
                                str1 = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                                outBuf = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);            /* old cmd          0x230020C21F     */
                                outBuf = "23" + chIndex.ToString() + valueBuf + "3EF";
                                str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, outBuf);
                            }
                        }
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                // Only 7016M/LC221/tDA1P1R1/7021A/87026/ZT-2026/Z2026/7024-87024 Module is suitable to read and set power on value via modbus protocol!
                const short func = 3;
                // The single-channel IDs always read channel 0. Others read register 192 +
                // chIndex. For example, channel 2 at address 1 sends "01 03 00 C2 00 01".
                if(io.module.ID == "7021A" || io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") chIndex = 0;
                p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, func, 192 + chIndex);
                byte[] ucBuf = Protocol.ModbusStrToByte(p.cmd);
                byte[] ucRec = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    // This is the same raw two-byte value as Read_AO: bytes 0x01 and 0xF4 give
                    // 500, unscaled.
                    if(fmt == 2) lValue = (ucRec[3] * 256) + (ucRec[4]); else fValue = (ucRec[3] * 256) + (ucRec[4]);
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
            }
            return errCode;
        }

        /// <summary>
        /// Set safe value of single analog output channel
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="hValue">hex value to set</param>
        /// <param name="fValue">float value to set</param>
        /// <returns></returns>
        public static Int16 SetSafeValue_AO(CIO io, ref CmdDebug p, Int16 fmt, Int16 chIndex, Int16 hValue, Single fValue) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            string str1, str2;
            Int16 func;
            Int16 retLast;
            byte[] ucBuf, ucRec;

            if(io.useProtocol < 1) {
                //------------------------------------------------------
                // Set Cmd
                //------------------------------------------------------
                buf = string.Empty;
                msg = string.Empty;
                // Safe values are set with "~AA5", "~AA50" for LC221 and tDA1P1R1, or "~AA5N" on
                // multi-channel modules. For example, address 1 and channel 3 give "~0153". Other
                // module types, and a count of 3, leave the command empty.
                if(io.module.moduleType == -1) {
                    switch(io.module.aoCh) {
                        case 1:                                                                                 /* I-7021 I-7024 */
                            
                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") buf = string.Format("~{0:X2}50", io.netAddress); else buf = string.Format("~{0:X2}5", io.netAddress);
                            break;
                        case 2: case 4: case 8:
                            buf = string.Format("~{0:X2}5{1:X1}", io.netAddress, chIndex);
                            break;
                        case 3:
                            break;
                    }
                } else {

                }
                p.cmd = buf;
                //------------------------------------------------------
                // Set Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {
                    // The record body str1 follows the same formats as SetPowerOn_AO's body, so
                    // the two kinds of records keep the same layout.
                    cmd = -1;                               /* temp output                */
                    str1 = string.Empty;
                    switch(io.module.aoCh) {
                        case 2: case 4: case 8:
                            switch(fmt) {
                                case 0: {
                                        // For example, channel 1 at 5.5 gives "105.500" for IDs
                                        // containing "22" or exactly "87026", and "1+05.500" for
                                        // other IDs.
                                        if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87026") {
                                            str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                        } else {
                                            if (fValue >= 0) {
                                                str1 = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                                            } else {
                                                str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                            }
                                        }
                                        break;
                                    }
                                case 1: {
                                        str1 = string.Format("{0:X1}{1:+000.00;-000.00}", chIndex, fValue);
                                        break;
                                    }
                                case 2: {
                                        // Only 87028C and IDs containing "22" keep 12 bits.
                                        // 87024C, which SetPowerOn_AO names, takes the 16-bit
                                        // branch here, so channel 0 and 0x1ABC give "01ABC".
                                        if (io.module.ID == "87028C") str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);           // PO output 12bit hex for 87028C
                                        else {
                                            if (io.module.ID.IndexOf("22") >= 0) str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);           // PO output 12bit hex if 12 bits I/O
                                            else str1 = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);     // PO output 16bit hex if 16 bits I/O
                                        }
                                        break;
                                    }
                            }
                            break;
                        case 1:                                                                                 /* I-7021 I-7024 */
                            switch(fmt) {
                                case 0: {
                                        // This has the same single-channel rules as SetPowerOn_AO.
                                        // An ID outside the three named cases leaves str1 empty.
                                        if (io.module.ID == "7021") {                                               /* I-7021       */
                                            str1 = string.Format("{0:00.000}", fValue);
                                        } else if(io.module.ID == "7021A") {                                        /* I-7021A      */
                                            if (fValue >= 0) {
                                                str1 = string.Format("+{0:00.000}", fValue);
                                            } else {
                                                str1 = string.Format("{0:00.000}", fValue);
                                            }
                                        } else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") {         /* I-7021.7024C */
                                            str1 = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                        }
                                        break;
                                    }
                                case 1: {
                                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")                  /* I-7021.7024C */
                                            str1 = string.Format("{0:X1}{1:+000.00;-000.00}", chIndex, fValue);
                                        else
                                            str1 = string.Format("{0:+000.00;-000.00}", fValue);
                                        break;
                                    }
                                case 2: {
                                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")                  /* I-7021.7024C */
                                            str1 = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);          
                                        else {
                                            str1 = string.Format("{0:X3}", hValue & 0xFFF);                         /* I-7021       */
                                        }
                                        break;
                                    }
                            }
                            break;
                    }
                    str2 = string.Empty;
                    // Multi-channel modules store the COMPARE and FOR_SAFE records unless their ID
                    // is in the first list, and the '~'-prefixed EEP record with "6S" before the
                    // body unless it is in the second list. Single-channel modules store the CH0
                    // records.
                    if (io.module.aoCh > 1) {                  /* I-7021 I-7024 */
                        if (io.module.ID != "87028C" && io.module.ID != "87028U" && io.module.ID != "87026P" && io.module.ID != "87024C" && io.module.ID != "87024U" && io.module.ID != "7026") {
                            str2 = string.Format("CH{0}_COMPARE_AO_SAFE_VALUE", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                            str2 = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                        }
                        if (io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R" && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024") {
                            str2 = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                            msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('~')), str2, "6S" + str1);
                        }
                    } else {
                        str2 = string.Format("CH0_COMPARE_AO_SAFE_VALUE");
                        msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                        str2 = string.Format("CH0_AO_FOR_SAFE");
                        msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('#')), str2, str1);
                    }
                    // The preset "!01" lets an offline call pass the reply check. The errCode
                    // comes from the cmd left by the last SetCmd that ran. If no SetCmd runs, cmd
                    // stays -1.
                    msg = "!01";
                    if(cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else errCode = 0;
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg.Substring(0, 1) == "!") {
                        return 0;
                    } else {
                        return (short)ErrorCode.CIO_NotSupport;
                    }
                } else {
                    return errCode;
                }
            } else {
                // Only 7016M/LC221/tDA1P1R1/7021A/87026/ZT-2026/Z2026/7024-87024 Module is suitable to read and set power on value via modbus protocol!
                func = 6;
                // As in SetPowerOn_AO, the value written is the one read back first. For 7016
                // modules it goes to register 0x60; otherwise it goes to register 96 + chIndex,
                // such as 0x62 for channel 2.
                int lValue = 0;
                float fValue2 = 0;
                retLast = 0;
                if(io.module.ID.IndexOf("7016") >= 0) {               							/* I-7016M       */
                    retLast = AOProtocol.Read_AO(io, ref p, -1, 0, ref fValue2, ref lValue);
                    // For example, a read-back of 1000 at address 1 sends "01 06 00 60 03 E8".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 60 {2:X2} {3:X2}", io.netAddress, func, (ushort)fValue2 / 256, (ushort)fValue2 % 256);
                } else {
                    retLast = AOProtocol.Read_LastAO(io, ref p, chIndex, fmt, ref fValue2, ref lValue);
                    if(fmt != 2) {
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 96 + chIndex, (ushort)(fValue2) / 256, (ushort)fValue2 % 256);
                    } else {
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 96 + chIndex, (lValue >> 8) & 0xFF, lValue & 0xFF);
                    }
                }
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                // This resets the -1 that Read_AO or Read_LastAO left in p.cmdType, before the
                // write is sent.
                p.cmdType = 0;
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
                return errCode;
            }
        }

        /// <summary>
        /// Get safe value of single analog output channel
        /// </summary>
        /// <param name="io">CIO class</param>
        /// <param name="p">CmdDebug class</param>
        /// <param name="fmt">Value Index 0:EU 1:%FSR 2:hex</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="fValue">float value</param>
        /// <param name="lValue">hex value</param>
        /// <returns></returns>
        public static Int16 GetSafeValue_AO(CIO io, ref CmdDebug p, Int16 fmt, Int16 chIndex, ref Single fValue, ref Int32 lValue) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string buf = string.Empty, msg = string.Empty;
            string str1 = string.Empty; ;
            string str2 = string.Empty; ;
            string msg1 = string.Empty, msg2 = string.Empty;
            int cmd;
            p.cmdType = -1;
            if(io.useProtocol < 1) {
                buf = string.Empty;
                if(io.module.moduleType == -1) {
                    switch(io.module.aoCh) {
                        case 1:                                                                                 /* I-7021 I-7024 */
                            // Safe values are read with "~AA4", "~AA40", or "~AA4N". For example,
                            // address 1 and channel 3 give "~0143".
                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") buf = string.Format("~{0:X2}40", io.netAddress); else buf = string.Format("~{0:X2}4", io.netAddress);
                            break;
                        case 2: case 4: case 8:
                            buf = string.Format("~{0:X2}4{1:X1}", io.netAddress, chIndex);
                            break;
                        case 3:
                            break;
                    }
                } else {

                }
                p.cmd = buf;
                //------------------------------------------------------
                // Get Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {
                    cmd = -1;                               /* temp output                */
                    // Single-channel modules rebuild the reply from the CH0 FOR_SAFE record,
                    // dropping 2 leading and 3 trailing characters.
                    if(io.module.aoCh == 1) {               /* I-7021 I-7024 */
                        str1 = string.Format("CH0_AO_FOR_SAFE");
                        str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                        if(str2 == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                        else {
                            msg2 = "!";
                            msg1 = str2.Substring(2, str2.Length - 5);
                            msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                            errCode = 0;
                        }
                    } else {
                        // Multi-channel modules can run two lookups. When both run, the EEP
                        // lookup's msg and errCode replace those of the FOR_SAFE lookup. If
                        // neither runs, msg stays empty.
                        if (io.module.ID != "87028C" && io.module.ID != "87028U" && io.module.ID != "87026P" && io.module.ID != "87024C" && io.module.ID != "87024U" && io.module.ID != "7026") {
                            str1 = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                            str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                            if(str2 == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                            else {
                                msg2 = "!";
                                msg1 = str2.Substring(3, str2.Length - 6);
                                msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                                errCode = 0;
                            }
                        }
                        if (io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R" && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024") {
                            str1 = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                            str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                            if(str2 == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                            else {
                                // The EEP record is decoded like Read_AO's power-on record: a lead
                                // character from the hex digits near the end, and a body that
                                // drops 5 leading and 3 trailing characters.
                                msg2 = Convert.ToChar(Convert.ToByte(str2.Substring(str2.Length - 3, 2), 16)).ToString();
                                msg1 = str2.Substring(5, str2.Length - 8);
                                msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                                errCode = 0;
                            }
                        }
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg[0] == '!') {
                        // Hex replies need at least 5 characters and value replies at least 7. A
                        // shorter reply returns 4 before any write-back.
                        if(fmt == 2) {
                            if(msg.Length < 5) return 4;
                            lValue = Convert.ToInt16(msg.Substring(3), 16);
                        } else {
                            if(msg.Length < 7) return 4;
                            fValue = Convert.ToSingle(msg.Substring(3));
                        }
                        /* Write Back into OffLine Data */
                        if(io.slotLocate >= 0) {                    /* Only for module */
                            cmd = -1;
                            if(io.module.aoCh == 1) {               /* I-7021 I-7024 */
                                str1 = string.Format("CH0_AO_FOR_SAFE");
                                str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                msg1 = msg.Substring(3);
                                str2 = "23" + msg1 + "3EF";
                                msg2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, str2);
                            } else {  

                                // Modules with an EEP record get only that record updated, with
                                // chIndex before the value. The others get their COMPARE record
                                // without a channel digit and their FOR_SAFE record with one.
                                if (io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R" && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024") {
                                    cmd = -1;
                                    str1 = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                                    str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                    msg1 = msg.Substring(3);
                                    str2 = "7E6S" + chIndex.ToString() + msg1 + "21P";
                                    msg2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, str2);
                                } else {
                                    cmd = -1;
                                    str1 = string.Empty;
                                    msg1 = msg.Substring(3);
                                    msg2 = string.Empty;
                                    str2 = string.Empty;
                                    /* For Common AO */
                                    /* Save to CH# CMD SAFE which is used to vertify update rsAO */
                                    str1 = string.Format("CH{0}_COMPARE_AO_SAFE_VALUE", chIndex);           /* old cmd          0x230020C21F     */
                                    str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                    str2 = "23" + msg1 + "3EF";                /* old cmd          0x230020C21F     */
                                    msg2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, str2);

                                    /* Write Power_On CMD and update rsAO to trigger module update output */
                                    cmd = -1;
                                    str1 = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                                    str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                                    str2 = "23" + chIndex.ToString() + msg1 + "3EF";                /* old cmd          0x230020C21F     */
                                    msg2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, str2);
                                }
                            }
                        }
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                // Only 7016M/LC221/tDA1P1R1/7021A/87026/ZT-2026/Z2026/7024-87024 Module is suitable to read and set power on value via modbus protocol!
                const short func = 3;
                // The single-channel IDs always use channel 0. Others read register 96 + chIndex.
                // For example, address 1 and channel 1 send "01 03 00 61 00 01".
                if(io.module.ID == "7021A" || io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") chIndex = 0;
                p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, func, 96 + chIndex);
                byte[] ucBuf = Protocol.ModbusStrToByte(p.cmd);
                byte[] ucRec = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    if(fmt == 2) lValue = (ucRec[3] * 256) + (ucRec[4]); else fValue = (ucRec[3] * 256) + (ucRec[4]);
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
            }
            return errCode;
        }

        /// <summary>
        /// Set Safe Value type and slew rate
        /// </summary>
        /// <param name="io">IO owner</param>
        /// <param name="p">Command Class</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="tt">Type Code</param>
        /// <param name="slw">Slew Rate</param>
        /// <returns>errCode</returns>
        public static Int16 SetAOTypeSlew(CIO io, ref CmdDebug p, Int16 chIndex, Byte tt, Byte slw) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string buf = string.Empty, msg = string.Empty;
            int cmd;
            string str1, str2;
            Int16 func;
            byte[] ucBuf, ucRec;

            if(io.useProtocol < 1) {
                buf = string.Empty;
                msg = string.Empty;
                if(io.module.moduleType == -1) {
                    // Type codes of 48 or more take two hex digits, and smaller codes take one.
                    // The channel is written in decimal. For example, address 1, channel 0, type
                    // 0x30 and slew 5 give "$0190305". Type 7 gives "$019075".
                    if(tt >= 48) {
                        buf = string.Format("${0:X2}9{1}{2:X2}{3:X1}", io.netAddress, chIndex, tt & 0xFF, slw & 0xFF);
                    } else {
                        buf = string.Format("${0:X2}9{1}{2:X1}{3:X1}", io.netAddress, chIndex, tt & 0xFF, slw & 0xFF);
                    }
                } else {

                }
                p.cmd = buf;
                //------------------------------------------------------
                // Set Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {
                    cmd = -1;                               /* temp output                */
                    str1 = string.Empty;
                    // The body of the standalone command is stored, also for a slot module (whose
                    // buf stays empty), as GetAOTypeSlew reads it back.
                    str1 = string.Format(tt >= 48 ? "9{0}{1:X2}{2:X1}" : "9{0}{1:X1}{2:X1}", chIndex, tt & 0xFF, slw & 0xFF);
                    str2 = string.Empty;
                    // The record is named per channel, such as "CH2_SET_RANGE_SLEW", and uses the
                    // hex code of '$' as its prefix. A negative cmd from SetCmd becomes
                    // ConfigFile_GetError.
                    str2 = string.Format("CH{0}_SET_RANGE_SLEW", chIndex);
                    msg = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmd, string.Format("{0:X2}", Convert.ToByte('$')), str2, str1);
                    if(cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else errCode = 0;
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                // When offline, the reply is the text returned by SetCmd. When online, it is the
                // module's reply. In both cases only a leading '!' counts as success.
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg.Substring(0, 1) == "!") {
                        return 0;
                    } else {
                        return (short)ErrorCode.CIO_NotSupport;
                    }
                } else {
                    return errCode;
                }
            } else {
                func = 70;
                Int16 retLast = 0;
                // On Modbus the type code is set first through Protocol.SetChTypeCode. Only the
                // result of the slew write below is returned.
                retLast = Protocol.SetChTypeCode(io, ref p, chIndex, tt);
                
                if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") {
                    func = 6;
                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") chIndex = 0;
                    // LC221 and tDA1P1R1 write the slew to register 0x0120 with function 6. For
                    // example, slew 5 at address 1 sends "01 06 01 20 00 05". GetAOTypeSlew reads
                    // the same register back.
                    p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} {3:X2} {4:X2}", io.netAddress, func, 32 + chIndex, (ushort)(slw / 256), slw % 256);
                } else if (io.module.ID == "Z2026") {
                    func = 70;
                    // Other modules use function 70 (0x46) with a fixed sub-code byte. Two-channel
                    // modules add the channel byte. For example, address 1, channel 1 and slew 5
                    // send "01 46 34 01 05", and other modules send "01 46 34 05".
                    if (io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2} {3:X2}", io.netAddress, func, chIndex, slw & 0xFF); else p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2}", io.netAddress, func, slw & 0xFF);
                } else {
                    func = 70;
                    if (io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2} {3:X2}", io.netAddress, func, chIndex, slw & 0xFF); else p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2}", io.netAddress, func, slw & 0xFF);
                }
                ucBuf = Protocol.ModbusStrToByte(p.cmd);
                ucRec = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                    errCode = 0;
                } else {
                    p.responseTime = resTime;
                    p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                }
                return errCode;
            }
        }

        /// <summary>
        /// Get Safe Value type and slew rate
        /// </summary>
        /// <param name="io">IO owner</param>
        /// <param name="p">Command Class</param>
        /// <param name="chIndex">Channel Index</param>
        /// <param name="tt">Type Code</param>
        /// <param name="slw">Slew Rate</param>
        /// <returns>errCode</returns>
        public static Int16 GetAOTypeSlew(CIO io, ref CmdDebug p, Int16 chIndex, ref Byte tt, ref Byte slw) {
            short rlen = 0;
            short resTime = 0;
            short errCode = 0;
            string buf = string.Empty, msg = string.Empty;
            string str1 = string.Empty, msg1 = string.Empty;
            string str2 = string.Empty, msg2 = string.Empty;
            int cmd;
            UInt16[] reg = new UInt16[1];

            if(io.useProtocol < 1) {
                buf = string.Empty;
                msg = string.Empty;
                //------------------------------------------------------
                // Get Cmd
                //------------------------------------------------------
                if(io.module.moduleType == -1) {
                    // For example, address 1 and channel 2 give "$0192". Other module types send
                    // an empty command.
                    buf = string.Format("${0:X2}9{1:X1}", io.netAddress, chIndex);
                } else {
                }
                p.cmd = buf;
                //------------------------------------------------------
                // Get Offline Data
                //------------------------------------------------------
                if((io.slotLocate >= 0 || io.isOffline)     /* Online or Offline          */
                    &&
                  !io.module.remote8K                       /* Not for remote module      */
                  ) {
                    //get offline data
                    cmd = -1;                               /* temp output                */
                    str1 = string.Empty;
                    str2 = string.Empty;
                    str1 = string.Format("CH{0}_SET_RANGE_SLEW", chIndex);
                    msg = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                    if(msg == string.Empty || cmd < 0) errCode = (short)ErrorCode.ConfigFile_GetError;
                    else {
                        // The lead character is rebuilt from the hex digits near the record's end.
                        // For 87026P the body is 3 characters from position 4 (a two-digit type
                        // and the slew); for other IDs it is 2 characters.
                        msg2 = Convert.ToChar(Convert.ToByte(msg.Substring(msg.Length - 3, 2), 16)).ToString();
                        if(io.module.ID == "87026P")
                            msg1 = msg.Substring(4, 3);
                        else
                            msg1 = msg.Substring(4, 2); //remove last char
                        msg = string.Format("{0}{1:X2}{2}", msg2, io.netAddress, msg1);
                        errCode = 0;
                    }
                }
                //------------------------------------------------------
                // Send Cmd
                //------------------------------------------------------
                if (!io.isOffline) errCode = IOAPI.doDCONCmd(io, p, ref rlen, p.cmd, ref msg, ref resTime);
                if(errCode == 0) {
                    p.responseTime = resTime;
                    p.rec = msg;
                    if(msg[0] == '!') {
                        if(io.module.ID == "87026P") {
                            // For 87026P the type code is two hex digits, so "!01305" gives type
                            // 0x30 and slew 5. Other modules use one digit each, so "!0175" gives
                            // type 7 and slew 5.
                            tt = Convert.ToByte(msg.Substring(3, 2), 16); 
                            slw = Convert.ToByte(msg.Substring(5, 1), 16);
                        } else {
                            tt = Convert.ToByte(msg.Substring(3, 1), 16); slw = Convert.ToByte(msg.Substring(4, 1), 16);
                        }
                        /* Write Back into OffLine Data, and not for remote module */
                        if(io.slotLocate >= 0) {
                            cmd = -1;
                            str1 = string.Empty;
                            str1 = string.Format("CH{0}_SET_RANGE_SLEW", chIndex);
                            str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref cmd);
                            msg2 = msg.Substring(3);
                            str2 = "249" + chIndex.ToString() + msg2 + "21F";     		//New Command 0x2491a00+21F
                            msg1 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref cmd, str1, str2);
                        }
                        errCode = 0;
                    } else errCode = (short)ErrorCode.CIO_NotSupport;
                }
            } else {
                // These IDs keep the slew in register 0x120 + chIndex and the type in 0x1A0 +
                // chIndex, both read with function 3. For example, channel 1 reads 0x121 and then
                // 0x1A1. Only the low byte is kept, so 0x0105 gives 5.
                if(io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" || io.module.ID.IndexOf("026") >= 0 || io.module.ID == "ZT-2024") {
                    UInt16 addr = 0;
                    addr = (UInt16)(0x120 + chIndex);

                    errCode = ModFun.modReadRegisters(io, ref p, 3, addr, 1, reg);
                    if(errCode == 0) {
                        slw = (byte)reg[0];
                        errCode = 0;
                    }

                    addr = (UInt16)(0x1a0 + chIndex);
                    // The type code is read only when the slew rate was, so a failure is returned.
                    if(errCode == 0) errCode = ModFun.modReadRegisters(io, ref p, 3, addr, 1, reg);

                    if(errCode == 0) {
                        tt = (byte)reg[0];
                        errCode = 0;
                    }
                } else {        //Read All type Code
                    Int16 retLast = 0;
                    // Other modules get the type code from Protocol.GetChTypeCode. Its result is
                    // held in retLast, and only the slew read decides errCode.
                    retLast = Protocol.GetChTypeCode(io, ref p, chIndex, ref tt);
                    
                    // A negative channel is read as channel 0. Two-channel modules add it as a
                    // byte, such as "01 46 33 01", and other modules send only the sub-code.
                    if (chIndex < 0) chIndex = 0;
                    short func = 70;
                    if (io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 33 {2:X2}", io.netAddress, func, chIndex); else p.cmd = string.Format("{0:X2} {1:X2} 33", io.netAddress, func);
                    byte[] ucBuf = Protocol.ModbusStrToByte(p.cmd);
                    byte[] ucRec = new byte[1024];
                    errCode = IOAPI.doModbusCmd(io, p, (Int16)(ucBuf.Length), ucBuf, ref rlen, ucRec, ref resTime);
                    if(errCode == 0) {
                        // The slew is the first data byte after the reply's header. Any failure is
                        // reported as NotSupprot, replacing the code from the send call.
                        slw = ucRec[3];
                        p.responseTime = resTime;
                        p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                        errCode = 0;
                    } else {
                        p.responseTime = resTime;
                        p.rec = Protocol.ModbusByteToStr(ucRec, rlen);
                        errCode = (short)ErrorCode.NotSupprot;
                    }
                }
            }
            return errCode;

        }
    }
}
