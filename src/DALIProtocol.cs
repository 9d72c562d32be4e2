/*
 * Drives DALI lighting gear through a gateway module, reached either by DCON-style ASCII strings
 * over a socket or serial port or by Modbus register and coil access over TCP or RTU, as chosen by
 * io.useProtocol. The DALI_* command methods each pick a DALI command code, sometimes first load a
 * value into DTR through DALI_ToDTR, and then call DALI_SendRec. DALI_SendRec writes the
 * address/command pair into gateway slot 0 with SendDaliCmd and polls GetDaliRespAndStatus until a
 * finished status appears or io.useTimeout milliseconds pass. The configure methods further down
 * talk to the gateway directly to start a bus search, allocate or change short addresses and read
 * the address map. Each method except Delay100 returns an Int16 code where 0 means success, and
 * the caller's CmdDebug receives command text and replies for diagnostics.
 */
using System;
using System.Runtime.CompilerServices;
using System.IO.Ports;
using CommuIO;
using LANNOTRA;

namespace LANNOTRA
{
    /// <summary>
    /// Holds no fields; each method builds its own timer and buffers, so the only state shared
    /// between calls lives in the CIO and CmdDebug objects passed in.
    /// </summary>
    public static class DALIProtocol
    {
        //Power control
        public static Int16 DALI_PowerControl(CIO io, ref CmdDebug p, Int16 address, Int16 controlType)
        {
            Int16 cmd = controlType;
            // In the non-query methods, daliResp, respStatus, wT and respStatusDesc only catch
            // DALI_SendRec's outputs and are then dropped; the caller sees only the packed return
            // code.
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            if ((cmd > 8) || (cmd < 0)) //非法值（针对校准时，范围（1~8））
                cmd = 0;
            // controlType goes out as the DALI command byte itself after the range check, so 5 is
            // sent as 5 while 12 or -1 becomes 0.
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //send go to scene command
        public static Int16 DALI_GoToSecene(CIO io, ref CmdDebug p, Int16 address, Int16 seceneIndex)
        {
            // Scene commands are 0x10 plus the index. Out-of-range indexes fall back to 0x10,
            // which is scene 0.
            Int16 cmd = (Int16)(0x10 + seceneIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            if ((seceneIndex > 15) || (seceneIndex < 0)) //illegal
                cmd = 0x10;
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //send reset command
        public static Int16 DALI_Reset(CIO io, ref CmdDebug p, Int16 address, Int16 seceneIndex)
        {
            // Command 32 is sent for any scene parameter in 0-16, which is otherwise unused. Any
            // other value is rejected with 13 and nothing is sent.
            Int16 cmd = 32;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            if ((seceneIndex > 16) || (seceneIndex < 0)) //illegal
                return (Int16)ErrorCode.NotSupprot;//参数错误
            // The returned code describes the bus exchange alone; the 100 ms wait that follows
            // runs whether that exchange succeeded or not.
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            Delay100();//100 ms Delay To Make sure success
            return result;
        }
        //set lamp level
        public static Int16 DALI_SetLampLevel(CIO io, ref CmdDebug p, Int16 address, Int16 level)
        {
            Int16 cmd = 33;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // Two bus exchanges happen here: level is first loaded into DTR through DALI_ToDTR,
            // which also waits 100 ms, and then command 33 at address acts on it. The DTR write's
            // own return code is not part of the value returned.
            DALI_ToDTR(io, ref p, level);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //get lamp level
        public static Int16 DALI_GetLampLevel(CIO io, ref CmdDebug p, Int16 address, ref Int16 level)
        {
            // A query command: the gear's reply byte arrives in daliResp and becomes the level.
            Int16 cmd = 0xA0;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            // level is written only on a zero result; on any failure the caller's variable keeps
            // whatever it held before.
            if (result == 0)
                level = daliResp;
            return result;
        }
        //get max level
        public static Int16 DALI_GetMaxLevel(CIO io, ref CmdDebug p, Int16 address, ref Int16 level)
        {
            // Same pattern as DALI_GetLampLevel with query code 0xA1; level changes only when the
            // exchange returns 0.
            Int16 cmd = 0xA1;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
                level = daliResp;
            return result;
        }
        //get min level
        public static Int16 DALI_GetMinLevel(CIO io, ref CmdDebug p, Int16 address, ref Int16 level)
        {
            // Query code 0xA2; as with the other level queries, a failed exchange leaves level
            // untouched.
            Int16 cmd = 0xA2;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
                level = daliResp;
            return result;
        }
        //get power on level
        public static Int16 DALI_GetPowerONLevel(CIO io, ref CmdDebug p, Int16 address, ref Int16 level)
        {
            // Query code 0xA3 sent as a command byte to address, distinct from DALI_ToDTR, which
            // uses 0xA3 in the address byte.
            Int16 cmd = 0xA3;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
                level = daliResp;
            return result;
        }
        //get system failure
        public static Int16 DALI_GetSystemFailureLevel(CIO io, ref CmdDebug p, Int16 address, ref Int16 level)
        {
            // Query code 0xA4; the reply byte is copied into level as is, only on success.
            Int16 cmd = 0xA4;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
                level = daliResp;
            return result;
        }
        //set max level
        public static Int16 DALI_SetMaxLevel(CIO io, ref CmdDebug p, Int16 address, Int16 maxLevel)
        {
            Int16 cmd = 0x2A;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // maxLevel goes into DTR first, then command 0x2A at address acts on the DTR value;
            // the return code covers only this second exchange.
            DALI_ToDTR(io, ref p, maxLevel);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //set min level
        public static Int16 DALI_SetMinLevel(CIO io, ref CmdDebug p, Int16 address, Int16 minLevel)
        {
            Int16 cmd = 0x2B;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // Same two-step order as DALI_SetMaxLevel: DTR first, then 0x2B. Reversing the order
            // would apply whatever DTR held before.
            DALI_ToDTR(io, ref p, minLevel);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //set system failure
        public static Int16 DALI_SetSystemFailureLevel(CIO io, ref CmdDebug p, Int16 address, Int16 level)
        {
            Int16 cmd = 0x2C;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // DTR load followed by 0x2C; each of these set methods takes at least the 100 ms DTR
            // wait plus two polled exchanges.
            DALI_ToDTR(io, ref p, level);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //set power on level
        public static Int16 DALI_SetPowerONLevel(CIO io, ref CmdDebug p, Int16 address, Int16 level)
        {
            Int16 cmd = 0x2D;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // DTR load followed by 0x2D, following the same order and return rule as the other set
            // methods.
            DALI_ToDTR(io, ref p, level);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //set fade time
        public static Int16 DALI_SetFadeTime(CIO io, ref CmdDebug p, Int16 address, Int16 time)
        {
            Int16 cmd = 0x2E;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // Only the low four bits of time are loaded: 0x13 goes into DTR as 3, while 0 to 15
            // pass unchanged.
            DALI_ToDTR(io, ref p, (Int16)(time & 0x0F));
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //set fade rate
        public static Int16 DALI_SetFadeRate(CIO io, ref CmdDebug p, Int16 address, Int16 rate)
        {
            Int16 cmd = 0x2F;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // rate is masked the same way, so 20 (0x14) is loaded as 4 before command 0x2F.
            DALI_ToDTR(io, ref p, (Int16)(rate & 0x0F));
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //get fade rate time
        public static Int16 DALI_GetFadeParameter(CIO io, ref CmdDebug p, Int16 address, ref Int16 time, ref Int16 rate)
        {
            Int16 cmd = 0xA5;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
            {
                // The reply byte carries time in the high nibble and rate in the low one: 0x47
                // gives time 4 and rate 7. Both outputs change only when the exchange returns 0.
                time = (Int16)((daliResp & 0xF0) >> 4);
                rate = (Int16)(daliResp & 0x0F);
            }
            return result;
        }
        //store secenr level
        public static Int16 DALI_StoreSeceneLevel(CIO io, ref CmdDebug p, Int16 address, Int16 seceneIndex, Int16 level)
        {
            // seceneIndex is added to 0x40 as given, with no range check here, so index 5 produces
            // 0x45; level is loaded into DTR before the command is sent.
            Int16 cmd = (Int16)(0x40 + seceneIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            DALI_ToDTR(io, ref p, level);
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //get scener level
        public static Int16 DALI_GetSceneLevel(CIO io, ref CmdDebug p, Int16 address, Int16 sceneIndex, ref Int16 level)
        {
            // Query code is 0xB0 plus the index, so scene 2 is read with 0xB2; the reply byte
            // becomes level.
            Int16 cmd = (Int16)(0xB0 + sceneIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
            {
                level = daliResp;
            }
            return result;
        }
        //clear scene
        public static Int16 DALI_ClearSecene(CIO io, ref CmdDebug p, Int16 address, Int16 seceneIndex)
        {
            // 0x50 plus the index, e.g. scene 4 gives 0x54; no DTR step, so only one exchange
            // happens.
            Int16 cmd = (Int16)(0x50 + seceneIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //get control gera status
        public static Int16 DALI_GetGearStatus(CIO io, ref CmdDebug p, Int16 address,
            ref bool gearStatus, ref bool lampStatus, ref bool isPowerON, ref bool limitError, ref bool fadingEnd,
            ref bool isResetState, ref bool isMissingShortAddress, ref bool isPowerFailure)
        {
            Int16 cmd = 0x90;
            Int16 result = -1;

            // Maps the 0/1 entries produced by Utility.ToBitArray to bools: entry value 0 reads as
            // false, 1 as true.
            Boolean[] DALIStatusArray = { false, true };
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;
            byte[] bitArray = new byte[8];
            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);


            if (result == 0)
            {
                // The eight entries from the reply byte go to the eight outputs in declared order,
                // entry 0 to gearStatus through entry 7 to isPowerFailure. When the exchange
                // fails, none of the outputs is touched.
                bitArray = Utility.ToBitArray((UInt32)daliResp, 8);

                gearStatus = DALIStatusArray[bitArray[0]];
                lampStatus = DALIStatusArray[bitArray[1]];
                isPowerON = DALIStatusArray[bitArray[2]];
                limitError = DALIStatusArray[bitArray[3]];
                fadingEnd = DALIStatusArray[bitArray[4]];
                isResetState = DALIStatusArray[bitArray[5]];
                isMissingShortAddress = DALIStatusArray[bitArray[6]];
                isPowerFailure = DALIStatusArray[bitArray[7]];

            }
            return result;
        }


        //get dtr
        /// <summary>
        /// get dtr
        /// </summary>
        public static Int16 DALI_GetDTRValue(CIO io, ref CmdDebug p, Int16 address, ref Int16 dtr)
        {
            // Query 0x98 reads back the gear's DTR, the register that DALI_ToDTR loads before each
            // set command.
            Int16 cmd = 0x98;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, address, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            if (result == 0)
                dtr = daliResp;
            return result;
        }
        //add to group
        public static Int16 DALI_AddToGroup(CIO io, ref CmdDebug p, Int16 addInAddr, Int16 addedGroupIndex)
        {
            // The group index is added to 0x60, so group 3 gives 0x63; one exchange, no DTR step.
            Int16 cmd = (Int16)(0x60 + addedGroupIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, addInAddr, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);

            return result;
        }
        /// <summary>
        /// delay 100ms
        /// </summary>
        public static void Delay100()
        {
            // Busy-waits instead of sleeping, so the calling thread stays occupied for the whole
            // 100 ms.
            HiResTimer hiresT = new HiResTimer();
            long t0 = hiresT.Value;
            // Elapsed milliseconds are tick difference times 1000 divided by the timer frequency;
            // with a 10 MHz frequency the loop ends after 1,000,000 ticks.
            while (((hiresT.Value - t0) * 1000L / hiresT.Frequency) < 100)
            {
                //do nothing
            }
        }
        //remove from group
        public static Int16 DALI_RemoveFromGroup(CIO io, ref CmdDebug p, Int16 removeOutAddr, Int16 removeOutGroupIndex)
        {
            // The group index is added to 0x70, so group 3 gives 0x73; this mirrors
            // DALI_AddToGroup's 0x60 base.
            Int16 cmd = (Int16)(0x70 + removeOutGroupIndex);
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            result = DALI_SendRec(io, ref p, removeOutAddr, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }
        //Show Address
        public static Int16 DALI_ShowAddressInGroups(CIO io, ref CmdDebug p, Int16 querryAddress, byte[] groupsArr)
        {
            Int16 cmd = 0xC0;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;
            Int16 lowGroups = 0;
            Int16 highGroups = 0;

            // The two queries return the low group byte (0xC0) and then the high one (0xC1),
            // joined as high*256+low, so groupsArr needs at least 16 entries. The second query is
            // sent only when the first succeeded.
            result = DALI_SendRec(io, ref p, querryAddress, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            lowGroups = daliResp;
            cmd = 0xC1;
            if (result == 0)
                result = DALI_SendRec(io, ref p, querryAddress, cmd, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            highGroups = daliResp;
            // groupsArr is written whatever result says; only a zero result means both bytes came
            // from successful replies.
            byte[] bitArray = new byte[16];
            // Example: low byte 0x05 and high byte 0x01 give 0x0105, whose 16 entries are copied
            // into groupsArr[0] through groupsArr[15].
            bitArray = Utility.ToBitArray((UInt32)(highGroups * 0x100 + lowGroups), 16);
            for (int i = 0; i < 16; i++)
                groupsArr[i] = bitArray[i];

            return result;
        }
        //direct lamp output
        public static Int16 DALI_DirectLampOutput(CIO io, ref CmdDebug p, Int16 address, Int16 powerLevel)
        {
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;

            // powerLevel travels as the command byte to address, through DALI_LampSendRec, which
            // has the same send-and-poll body as DALI_SendRec.
            result = DALI_LampSendRec(io, ref p, address, powerLevel, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            return result;
        }

        #region DALI_CALL_COMMAND


        /// <summary>
        /// 发送控制数据 + 获取控制数据
        /// </summary>
        public static Int16 DALI_SendRec(CIO io, ref CmdDebug p, Int16 daliAddr, Int16 daliCmd, ref Int16 daliResp, ref Int16 respStatus, ref long wT, ref string respStatusDesc)
        {
            // Text for gateway status codes 0 to 7; it is looked up only once polling stops on a
            // status of 3 or higher.
            string[] DALIStatusDesc = new String[8] { "no command", "command to be executed", "executing command", "command finished and answer not available", "command finished and no answer received", "command finished and answer got data", "command finished and invalid data in answer", "command finished and answer too early" };

            // A private CmdDebug collects the send and each poll; only its command name, command
            // text and latest reply are copied to the caller's p, so p.responseTime is not set by
            // this method.
            CmdDebug p2 = new CmdDebug("DALISendRec");
            HiResTimer hiresT = new HiResTimer();
            // t0 is taken before the send, so both the timeout and wT include the time spent
            // sending.
            long t0 = hiresT.Value;
            Int16 result = 0;
            // The command goes into slot 0, the same slot polled below; a different slot here
            // would leave the poll reading an unrelated status.
            Int16 subR = SendDaliCmd(io, ref p2, daliAddr, daliCmd, 0x00);
            p.cmdName = p2.cmdName;
            p.cmd = p2.cmd;
            // If the send fails no polling happens and result stays 0, so the return is the send
            // code in the high byte alone; a send code of 2 returns 0x0200, that is 512.
            if (subR == 0)
            {
                // Polls the status without any pause until a final status arrives or io.useTimeout
                // milliseconds pass. On timeout the last poll result is returned, or COMMUU_ERR
                // when that poll succeeded but no final status was seen. A final status other than
                // 3 (answer not available) or 5 (answer got data), such as no answer received or
                // invalid data in answer, also gives COMMUU_ERR.
                while (((hiresT.Value - t0) * 1000L / hiresT.Frequency) < io.useTimeout)
                {
                    result = GetDaliRespAndStatus(io, ref p2, 0x00, ref daliResp, ref respStatus);
                    if (result == 0)
                    {
                        // p.rec follows every successful poll, so after a timeout it holds the
                        // last reply seen.
                        p.rec = p2.rec;
                        // Statuses 0 to 2 mean the command is still queued or executing, so the
                        // loop polls again at once.
                        if (respStatus >= 3)
                        {
                            // wT is the milliseconds from before the send to the final status; on
                            // timeout it keeps the caller's value.
                            wT = (hiresT.Value - t0) * 1000L / hiresT.Frequency;
                            respStatusDesc = DALIStatusDesc[respStatus];

                            break;
                        }
                    }
                }
                if ((result == 0) && (respStatus != 3) && (respStatus != 5))
                    result = (Int16)Constants.COMMUU_ERR;
            }
            // Packs both stages into one Int16: send result in the high byte, poll result in the
            // low byte. 0 only when the send and the last poll both returned 0.
            return (Int16)((subR << 8) | result);
        }
        /// <summary>
        /// 发送控制数据 + 获取控制数据
        /// </summary>
        public static Int16 DALI_LampSendRec(CIO io, ref CmdDebug p, Int16 daliAddr, Int16 daliCmd, ref Int16 daliResp, ref Int16 respStatus, ref long wT, ref string respStatusDesc)
        {
            // Same body as DALI_SendRec: send into slot 0, poll until status 3 or higher or
            // io.useTimeout, accept only statuses 3 and 5, and pack the send code high and the
            // poll code low.
            string[] DALIStatusDesc = new String[8] { "no command", "command to be executed", "executing command", "command finished and answer not available", "command finished and no answer received", "command finished and answer got data", "command finished and invalid data in answer", "command finished and answer too early" };

            CmdDebug p2 = new CmdDebug("DALISendRec");
            HiResTimer hiresT = new HiResTimer();
            long t0 = hiresT.Value;
            Int16 result = 0;
            Int16 subR = SendDaliCmd(io, ref p2, daliAddr, daliCmd, 0x00);
            p.cmdName = p2.cmdName;
            p.cmd = p2.cmd;
            if (subR == 0)
            {
                while (((hiresT.Value - t0) * 1000L / hiresT.Frequency) < io.useTimeout)
                {
                    result = GetDaliRespAndStatus(io, ref p2, 0x00, ref daliResp, ref respStatus);
                    if (result == 0)
                    {
                        p.rec = p2.rec;
                        if (respStatus >= 3)
                        {
                            wT = (hiresT.Value - t0) * 1000L / hiresT.Frequency;
                            respStatusDesc = DALIStatusDesc[respStatus];

                            break;
                        }
                    }
                }
                if ((result == 0) && (respStatus != 3) && (respStatus != 5))
                    result = (Int16)Constants.COMMUU_ERR;
            }
            return (Int16)((subR << 8) | result);
        }
        #endregion


        #region control command sub
        public static Int16 DALI_ToDTR(CIO io, ref CmdDebug p, Int16 dtrVal)
        {
            // 0xA3 sits in the address byte and dtrVal in the command byte, forming the two-byte
            // DALI special command that loads DTR.
            Int16 daliAddr = 0xA3;
            Int16 result = -1;
            Int16 daliResp = 0;
            long wT = 0;
            Int16 respStatus = -1;
            string respStatusDesc = string.Empty;
            result = DALI_SendRec(io, ref p, daliAddr, dtrVal, ref daliResp, ref respStatus, ref wT, ref respStatusDesc);
            // The 100 ms busy-wait runs after every DTR write, delaying whatever command the
            // caller sends next.
            Delay100();

            return result;
        }
        /// <summary>
        /// 发送DALI控制命令
        /// </summary>
        public static Int16 SendDaliCmd(CIO io, ref CmdDebug p, Int16 daliAddr, Int16 daliCmd, Int16 cmdIndex)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;

            // Each gateway helper below resets p.cmdType to 0 before building its request.
            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Example: netAddress 1, cmdIndex 0, daliAddr 0xA3 and daliCmd 0x7F give
                        // "@01DC0A37F"; cmdIndex is printed in decimal with no padding.
                        cmd1 = string.Format("@{0:X2}DC{1}{2:X2}{3:X2}", io.netAddress, cmdIndex, daliAddr, daliCmd);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    // Success needs both a zero transport code and a reply starting with '!';
                    // anything else becomes COMMUU_ERR.
                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    // Modbus command slots are holding registers starting at 0x20, one per
                    // cmdIndex, so slot 0 is register 0x20.
                    UInt16 addrMB = (UInt16)(0x20 + cmdIndex);

                    // Address goes in the high byte and command in the low byte: 0xA3 and 0x7F
                    // give 0xA37F, which wraps to a negative Int16 but keeps the same bits on the
                    // wire.
                    resultMain = ModFun.modWriteInt(io, ref p, addrMB, (Int16)((daliAddr << 8) + daliCmd));
                    if (resultMain == 0)
                    {
                        resultMain = 0;
                    }
                    break;
                default:
                    // Any other protocol returns NotSupprot without any I/O.
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }
            return resultMain;
        }
        /// <summary>
        /// 获取当前 DALI 执行状态
        /// </summary>
        public static Int16 GetDaliExecuteStatus(CIO io, ref CmdDebug p, ref Int16 status, Byte[] bitArry)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Example: netAddress 0x0A gives "@0ADE".
                        cmd1 = string.Format("@{0:X2}DE", io.netAddress);
                    }
                    p.cmd = cmd1;


                    resultMain =
                    IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {

                        // The status byte is the two hex characters after the reply prefix.
                        status = System.Convert.ToInt16(rec.Substring(3, 2), 16);
                        // bitArry must hold at least 8 entries; the entries from
                        // Utility.ToBitArray are copied into its first eight positions.
                        Utility.ToBitArray((uint)status, 8).CopyTo(bitArry, 0);
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    UInt16[] regValue = new UInt16[1];

                    // Function code 3 reads one holding register; status keeps the whole 16-bit
                    // value, while bitArry receives the 8 entries from Utility.ToBitArray.
                    resultMain =
                    ModFun.modReadRegisters(io, ref p, 3, 0x100, 1, regValue);

                    if (resultMain == 0)
                    {
                        status = (Int16)regValue[0];
                        // The status sits in holding register 0x100.
                        Utility.ToBitArray((uint)status, 8).CopyTo(bitArry, 0);
                        resultMain = 0;

                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }

            return resultMain;
        }
        /// <summary>
        /// 获取 DALI 命令执行后的状态
        /// </summary>
        public static Int16 GetDaliRespAndStatus(CIO io, ref CmdDebug p, Int16 cmdIndex, ref Int16 resp, ref Int16 status)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            p.cmdType = 0;
            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // cmdIndex is printed in decimal, so slot 0 with netAddress 1 gives
                        // "@01DS0".
                        cmd1 = string.Format("@{0:X2}DS{1}", io.netAddress, cmdIndex);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);
                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        // Each slot takes four hex characters after the three-character prefix,
                        // response then status: slot 0 reads characters 3-4 and 5-6, slot 1 reads
                        // 7-8 and 9-10.
                        resp = System.Convert.ToInt16(rec.Substring(3 + cmdIndex * 4, 2), 16);
                        status = System.Convert.ToInt16(rec.Substring(5 + cmdIndex * 4, 2), 16);

                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain =
                        (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:
                    UInt16[] regValue = new UInt16[1];
                    resultMain =
                    ModFun.modReadRegisters(io, ref p, 3, (UInt16)cmdIndex, 1, regValue);
                    if (resultMain == 0)
                    {
                        // The high byte is the DALI reply and the low byte the status: 0x7F05
                        // gives resp 0x7F and status 5.
                        resp = (Int16)((regValue[0] >> 8) & 0x00FF);
                        status = (Int16)(regValue[0] & 0x00FF);
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }

            return resultMain;
        }
        #endregion
        #region configure command sub

        /// <summary>
        /// 获取 DALI 控制器的搜索状态
        /// </summary>
        public static Int16 GetDaliSearchingStatus(CIO io, ref CmdDebug p, ref Int16 status)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;

            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Same DF command as StartDaliSearching but without the trailing '1', so
                        // it only reads.
                        cmd1 = string.Format("@{0:X2}DF", io.netAddress);
                    }
                    p.cmd = cmd1;
                    resultMain =
                    IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {

                        // The status is a single hex digit at position 3, so it ranges from 0 to
                        // 15.
                        status = System.Convert.ToInt16(rec.Substring(3, 1), 16);
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:
                    UInt16 cmdIndex = 257;//DALI 控制器的搜索
                    // The search flag is coil 257 + 1 = 258, the same coil StartDaliSearching sets
                    // to true.
                    UInt16 addrMB = (UInt16)(cmdIndex + 0x01);
                    Byte[] regValue = new Byte[1];

                    resultMain = ModFun.modReadCoils(io, ref p, 0x01, addrMB, 1, 1, regValue);

                    if (resultMain == 0)
                    {
                        // The coil byte from modReadCoils is copied into status unchanged.
                        status = regValue[0];
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }

            return resultMain;
        }

        /// <summary>
        /// 开始搜索
        /// </summary>
        public static Int16 StartDaliSearching(CIO io, ref CmdDebug p)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;

            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Adding '1' to the DF command starts the search; GetDaliSearchingStatus
                        // sends plain DF to follow it.
                        cmd1 = string.Format("@{0:X2}DF1", io.netAddress);
                    }
                    p.cmd = cmd1;
                    resultMain =
                    IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain =
                        (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    UInt16 cmdIndex = 257;//DALI 控制器的搜索
                    UInt16 addrMB = (UInt16)(cmdIndex + 0x01);

                    // Setting coil 258 to true starts the search over Modbus;
                    // GetDaliSearchingStatus reads the same coil.
                    resultMain =
                    ModFun.modWriteSingleCoil(io, ref p, addrMB, true);
                    if (resultMain == 0)
                    {
                        resultMain = 0;
                    }

                    break;

                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }

            return resultMain;
        }

        /// <summary>
        /// 获取地址配置状态
        /// </summary>
        public static Int16 GetAllocateAddrStatus(CIO io, ref CmdDebug p, ref Int16 allocateNum, ref Int16 status)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        cmd1 = string.Format("@{0:X2}DN", io.netAddress);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        // Two hex bytes follow the prefix: count at 3-4 and status at 5-6, so a
                        // reply of "!011402" gives allocateNum 0x14 (20) and status 2.
                        allocateNum = System.Convert.ToInt16(rec.Substring(3, 2), 16);
                        status = System.Convert.ToInt16(rec.Substring(5, 2), 16);

                        p.responseTime = respTime; p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    // Register 0x141 is also the one AllocateDaliAddr writes, so reads and writes
                    // of allocation meet in one register.
                    UInt16 addrMB = 0x141;
                    UInt16[] regValue = new UInt16[1];

                    resultMain = ModFun.modReadRegisters(io, ref p, 3, addrMB, 1, regValue);

                    if (resultMain == 0)
                    {
                        // The high byte is the allocated count and the low byte the status: 0x1402
                        // gives 20 and 2.
                        allocateNum = (Int16)((regValue[0] >> 8) & 0x00FF);
                        status = (Int16)(regValue[0] & 0x00FF);
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }

            return resultMain;
        }

        /// <summary>
        /// 分配地址
        /// </summary>
        public static Int16 AllocateDaliAddr(CIO io, ref CmdDebug p, Byte daliAddr)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;

            p.cmdType = 0;

            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Example: netAddress 1 and daliAddr 5 give "@01DN0501".
                        cmd1 = string.Format("@{0:X2}DN{1:X2}01", io.netAddress, daliAddr);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    UInt16 addrMB = 0x141;

                    // 0x100 + daliAddr puts 1 in the high byte and the address in the low byte, so
                    // address 5 writes 0x0105; daliAddr is a Byte, so the sum stays below 0x200.
                    resultMain = ModFun.modWriteInt(io, ref p, addrMB, (Int16)(0x100 + daliAddr));

                    if (resultMain == 0)
                    {
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }
            return resultMain;
        }

        /// <summary>
        /// 获取所有 DALI 地址的映射
        /// </summary>
        public static Int16 GetAllDaliMap(CIO io, ref CmdDebug p, byte[] bitArray)
        {

            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            UInt32 value1 = 0;
            UInt32 value2 = 0;
            // bitArray must hold at least 64 entries: entries 0-31 and 32-63 each come from one
            // 32-bit word.
            Byte[] value3 = new Byte[32];
            Int32 index1 = 0;
            p.cmdType = 0;
            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        cmd1 = string.Format("@{0:X2}DP", io.netAddress);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        // The reply carries two 8-hex-digit words after the prefix; the second
                        // (characters 11-18) fills bitArray[0..31] and the first (characters 3-10)
                        // fills bitArray[32..63].
                        value1 = System.Convert.ToUInt32(rec.Substring(11, 8), 16);
                        value3 = Utility.ToBitArray(value1, 32);
                        for (index1 = 0; index1 < 32; index1++)
                            bitArray[index1] = value3[index1];
                        value2 = System.Convert.ToUInt32(rec.Substring(3, 8), 16);

                        value3 = Utility.ToBitArray(value2, 32);
                        for (index1 = 0; index1 < 32; index1++)
                            bitArray[index1 + 32] = value3[index1];

                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    UInt16 addrMB = 0x120;
                    UInt16[] regValue = new UInt16[4];

                    // Reads four holding registers from 0x120: registers 0 and 1 form the first
                    // word low then high, registers 2 and 3 the second.
                    resultMain = ModFun.modReadRegisters(io, ref p, 03, addrMB, 4, regValue);

                    if (resultMain == 0)
                    {
                        // Example: regValue[0] 0x0003 and regValue[1] 0x0000 give value1 3, whose
                        // 32 entries fill bitArray[0..31].
                        value1 = (UInt32)(regValue[0] + (regValue[1] << 16));
                        value3 = Utility.ToBitArray(value1, 32);
                        for (index1 = 0; index1 < 32; index1++)
                            bitArray[index1] = value3[index1];
                        value2 = (UInt32)(regValue[2] + (regValue[3] << 16));
                        value3 = Utility.ToBitArray(value2, 32);

                        for (index1 = 0; index1 < 32; index1++)
                            bitArray[index1 + 32] = value3[index1];

                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }
            return resultMain;
        }


        /// <summary>
        /// 获取 DALI 状态
        /// </summary>
        public static Int16 GetChangedDaliStatus(CIO io, ref CmdDebug p, ref Int16 status)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            p.cmdType = 0;
            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        cmd1 = string.Format("@{0:X2}DR", io.netAddress);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        // One hex digit at position 3, as in GetDaliSearchingStatus, so the value
                        // lies between 0 and 15.
                        status = System.Convert.ToInt16(rec.Substring(3, 1), 16);
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    // Register 0x140 is also where ChangedDaliAddr writes the old/new address
                    // pair.
                    UInt16 addrMB = 0x140;

                    UInt16[] regValue = new UInt16[1];

                    resultMain = ModFun.modReadRegisters(io, ref p, 3, addrMB, 1, regValue);

                    if (resultMain == 0)
                    {
                        // Only the low byte of the register is kept as status; the high byte is
                        // dropped.
                        status = (Int16)(regValue[0] & 0x00FF);
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }
            return resultMain;
        }
        /// <summary>
        /// 修改 DALI 地址
        /// </summary>
        public static Int16 ChangedDaliAddr(CIO io, ref CmdDebug p, Int16 oldAA, Int16 newAA)
        {
            Int16 resultMain = 0;
            Int16 rlen = 0;
            Int16 respTime = 0;
            p.cmdType = 0;
            switch (io.useProtocol)
            {
                case (Int16)Input.SOCKET:
                case (Int16)Input.COM:
                    string cmd1 = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (Int16)Constants.I7K_TYPE)
                    {
                        // Example: netAddress 1, oldAA 3 and newAA 10 give "@01DR030A".
                        cmd1 = string.Format("@{0:X2}DR{1:X2}{2:X2}", io.netAddress, oldAA, newAA);
                    }
                    p.cmd = cmd1;
                    resultMain = IOAPI.doDCONCmd(io, p, ref rlen, cmd1, ref rec, ref respTime);

                    if ((resultMain == 0) && (rec[0] == '!'))
                    {
                        p.responseTime = respTime;
                        p.rec = rec;
                    }
                    else
                        resultMain = (Int16)Constants.COMMUU_ERR;
                    break;
                case (Int16)Input.TCP:
                case (Int16)Input.MODRTU:

                    UInt16 addrMB = 0x140;
                    // The new address goes in the high byte and the old in the low byte, the
                    // reverse of the DCON string's order: old 3 and new 10 give 0x0A03.
                    Int16 value1 = (Int16)((newAA << 8) + oldAA);

                    resultMain = ModFun.modWriteInt(io, ref p, addrMB, value1);

                    if (resultMain == 0)
                    {
                        resultMain = 0;
                    }
                    break;
                default:
                    resultMain = (Int16)ErrorCode.NotSupprot;//参数错误
                    break;
            }
            return resultMain;
        }
        #endregion
    }
}
