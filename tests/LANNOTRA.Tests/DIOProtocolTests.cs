/*
 * Runs DIOProtocol jobs against a Rig built from a protocol number and a table of "request =>
 * reply" pairs, then checks the return code, the decoded values and the exact requests in r.Sent.
 * Most jobs are run twice: once over DCON text (-1) and once over Modbus frames (3). Zero means
 * success. The last tests show 12 for a reply with the wrong lead character, 13 for a job the
 * protocol or module does not serve, and 15 for an offline read with nothing stored. Offline cases
 * use a bare CIO with isOffline set and no rig.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// DIOProtocol jobs over the module stand-in: DCON over TCP (-1) and Modbus TCP (3).
    /// </summary>
    public class DIOProtocolTests
    {
        /// <summary>
        /// Builds a DCON rig whose module has moduleType 5 and sits in slot 2. Slot-aware jobs then
        /// put "S2" in their requests, as in "$01S26" and "~01S25PC".
        /// </summary>
        private static Rig Slot(params string[] table)
        {
            Rig r = new Rig(-1, table);
            r.io.module.moduleType = 5;
            r.io.slotLocate = 2;
            return r;
        }

        [Fact]
        public void DOOutput_WriteDO_WriteDOBit_ReadDO()
        {
            // One CmdDebug is reused across calls. Each job takes it by ref and leaves the last
            // reply in p.rec, which the Modbus block below checks.
            CmdDebug p = new CmdDebug("DO");
            uint v = 0;
            byte[] bits = new byte[16];
            // A request missing from the table gets "?01", as the watchdog test shows. Each
            // request here must therefore match an entry exactly, or the job returns 12.
            using (Rig r = new Rig(-1, "@010ABC => >", "#01B201 => >", "@01 => >0ABC"))
            {
                r.io.module.doCh = 12;
                // DCON output width follows doCh in whole bytes. Twelve channels need two bytes,
                // so 0xABC goes out as the four hex digits "0ABC". With 8 channels two digits are
                // sent, as in "@01A5".
                Assert.Equal(0, DIOProtocol.WriteDO(r.io, ref p, 0xABC));
                // The single-bit request does not depend on doCh: the error test sends the same
                // "#01B201" with 8 channels.
                Assert.Equal(0, DIOProtocol.WriteDOBit(r.io, ref p, 10, 1));
                Assert.Equal(0, DIOProtocol.ReadDO(r.io, ref p, ref v, bits));
                Assert.Equal(0xABCu, v);
                // Bits are spread least significant first. 0xABC is 1010 1011 1100, so bits 0..11
                // read 0,0,1,1,1,1,0,1,0,1,0,1.
                Assert.Equal(new byte[] { 0, 0, 1, 1, 1, 1, 0, 1, 0, 1, 0, 1 }, bits[..12]);
                Assert.Equal(new[] { "@010ABC", "#01B201", "@01" }, r.Sent);
            }
            // 10 coils take 2 bytes, and the 0F frame carries them
            using (Rig r = new Rig(3, "01 0F 00 00 00 0A 02 A5 02 => 01 0F 00 00 00 0A",
                "01 05 00 03 FF 00 => 01 05 00 03 FF 00", "01 01 00 00 00 0A => 01 01 02 A5 02"))
            {
                // Ten coils need two data bytes. WriteDO sends function 0F, start 0, quantity
                // 000A, byte count 02, then the value low byte first: 0x2A5 becomes A5 02.
                r.io.module.doCh = 10;
                Assert.Equal(0, DIOProtocol.WriteDO(r.io, ref p, 0x2A5));
                // A single coil is written with function 05, using the channel as the address
                // (here 3) and FF 00, the Modbus ON value.
                Assert.Equal(0, DIOProtocol.WriteDOBit(r.io, ref p, 3, 1));
                Assert.Equal(0, DIOProtocol.ReadDO(r.io, ref p, ref v, bits));
                Assert.Equal(0x2A5u, v);
                // Over Modbus, p.rec keeps the whole reply as spaced hex, including the unit id
                // and function code.
                Assert.Equal("01 01 02 A5 02", p.rec);
                Assert.Equal(new[] { "01 0F 00 00 00 0A 02 A5 02", "01 05 00 03 FF 00", "01 01 00 00 00 0A" }, r.Sent);
            }
        }

        [Fact]
        public void DOPowerOn_SetGet()
        {
            CmdDebug p = new CmdDebug("PowerOn");
            uint v = 0;
            byte[] bits = new byte[8];
            using (Rig r = new Rig(-1, "~015P => !01", "~014P => !01A5"))
            {
                r.io.module.doCh = 8;
                // The DCON set request carries no value: only "~015P" is sent. The value read back
                // comes from the get's reply "!01A5".
                Assert.Equal(0, DIOProtocol.SetDOPowerON(r.io, ref p, 0xA5));
                Assert.Equal(0, DIOProtocol.GetDOPowerON(r.io, ref p, ref v, bits));
                Assert.Equal(0xA5u, v);
                // 0xA5 is 1010 0101, so least-significant-first bits give 1,0,1,0,0,1,0,1.
                Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, bits);
                Assert.Equal(new[] { "~015P", "~014P" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 46 27 34 12 => 01 46 27", "01 46 28 => 01 46 28 34 12"))
            {
                r.io.module.doCh = 16;
                // Over Modbus the value follows function 46 and sub-code 27, low byte first, so
                // 0x1234 goes out as 34 12. The get uses sub-code 28 and reads its reply the same
                // way.
                Assert.Equal(0, DIOProtocol.SetDOPowerON(r.io, ref p, 0x1234));
                Assert.Equal(0, DIOProtocol.GetDOPowerON(r.io, ref p, ref v, new byte[16]));
                Assert.Equal(0x1234u, v);
                Assert.Equal(new[] { "01 46 27 34 12", "01 46 28" }, r.Sent);
            }
        }

        [Fact]
        public void DOSafeValue_SetGet()
        {
            CmdDebug p = new CmdDebug("Safe");
            uint v = 0;
            using (Rig r = new Rig(-1, "~015S => !01", "~014S => !011234"))
            {
                r.io.module.doCh = 16;
                // As with power-on, "~015S" carries no value. The get parses "!011234" as hex,
                // giving 0x1234 for 16 channels.
                Assert.Equal(0, DIOProtocol.SetSafeValue(r.io, ref p, 0x1234));
                Assert.Equal(0, DIOProtocol.GetDOSafeValue(r.io, ref p, ref v, new byte[16]));
                Assert.Equal(0x1234u, v);
                Assert.Equal(new[] { "~015S", "~014S" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 0F 00 80 00 08 01 5A => 01 0F 00 80 00 08", "01 01 00 80 00 08 => 01 01 01 5A"))
            {
                r.io.module.doCh = 8;
                // Modbus safe values live in coils starting at 0x80. Eight coils fit one byte, so
                // 0x5A is sent as byte count 01 and data 5A, and the same byte comes back.
                Assert.Equal(0, DIOProtocol.SetSafeValue(r.io, ref p, 0x5A));
                Assert.Equal(0, DIOProtocol.GetDOSafeValue(r.io, ref p, ref v, new byte[8]));
                Assert.Equal(0x5Au, v);
                Assert.Equal(new[] { "01 0F 00 80 00 08 01 5A", "01 01 00 80 00 08" }, r.Sent);
            }
        }

        [Fact]
        public void ReadDI_SlotModule_TenChannelsTakeTwoBytes()
        {
            // The slot number follows "S": "$01S26" reads slot 2. The reply digits "03FF" are four
            // hex digits because 10 channels need two bytes, and only the low 10 bits fill the
            // array.
            using (Rig r = Slot("$01S26 => !0103FF"))
            {
                r.io.module.diCh = 10;
                CmdDebug p = new CmdDebug("ReadDI");
                uint di = 0;
                byte[] bits = new byte[10];
                Assert.Equal(0, DIOProtocol.ReadDI(r.io, ref p, ref di, bits));
                Assert.Equal(0x3FFu, di);
                Assert.Equal(new byte[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 }, bits);
                Assert.Equal(new[] { "$01S26" }, r.Sent);
            }
        }

        [Fact]
        public void DICounter_ReadClear()
        {
            CmdDebug p = new CmdDebug("Cnt");
            uint cnt = 0;
            using (Rig r = new Rig(-1, "#013 => !0100256", "$01C3 => !01"))
            {
                r.io.module.diCh = 8;
                // After "!01", the counter digits 00256 are read as decimal, giving 256 rather
                // than hex 0x256.
                Assert.Equal(0, DIOProtocol.ReadDICnt(r.io, ref p, 3, ref cnt));
                Assert.Equal(256u, cnt);
                Assert.Equal(0, DIOProtocol.ClearDICnt(r.io, ref p, 3));
                Assert.Equal(new[] { "#013", "$01C3" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 04 00 03 00 01 => 01 04 02 01 00", "01 05 02 03 FF 00 => 01 05 02 03 FF 00"))
            {
                r.io.module.diCh = 8;
                // Modbus reads the counter from input register 3 with function 04 and takes the
                // register big-endian, so 01 00 is 256. Clearing turns on coil 0x203 for channel
                // 3.
                Assert.Equal(0, DIOProtocol.ReadDICnt(r.io, ref p, 3, ref cnt));
                Assert.Equal(256u, cnt);
                Assert.Equal(0, DIOProtocol.ClearDICnt(r.io, ref p, 3));
                Assert.Equal(new[] { "01 04 00 03 00 01", "01 05 02 03 FF 00" }, r.Sent);
            }
        }

        [Fact]
        public void DILatch_ReadClear()
        {
            CmdDebug p = new CmdDebug("Latch");
            uint latch = 0;
            byte[] bits = new byte[8];
            using (Rig r = new Rig(-1, "$01L1 => !A500", "$01C => !01"))
            {
                r.io.module.diCh = 8;
                // Latch type 1 selects "$01L1". The reply "!A500" has no address after "!", and
                // the job decodes it as 0xA5, spread least significant first.
                Assert.Equal(0, DIOProtocol.ReadDILatch(r.io, ref p, 1, ref latch, bits));
                Assert.Equal(0xA5u, latch);
                Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, bits);
                Assert.Equal(0, DIOProtocol.ClearDILatch(r.io, ref p));
                Assert.Equal(new[] { "$01L1", "$01C" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 01 00 60 00 08 => 01 01 01 5A", "01 05 01 00 FF 00 => 01 05 01 00 FF 00"))
            {
                r.io.module.diCh = 8;
                // Over Modbus, latch type 0 reads 8 coils from 0x60, and byte 5A gives 0x5A.
                // ClearDILatch turns on coil 0x100.
                Assert.Equal(0, DIOProtocol.ReadDILatch(r.io, ref p, 0, ref latch, bits));
                Assert.Equal(0x5Au, latch);
                Assert.Equal(0, DIOProtocol.ClearDILatch(r.io, ref p));
                Assert.Equal(new[] { "01 01 00 60 00 08", "01 05 01 00 FF 00" }, r.Sent);
            }
        }

        [Fact]
        public void HostWatchdog_SetGetStatusReset_HostOK_TimeoutEvent()
        {
            short time = 0, en = 0;
            bool status = false;
            List<string> events = new List<string>();
            // The handler records only each event's level and title, so the raised timeout can be
            // compared as "1 Host WDT Timeout".
            Action<int, string, string> h = (level, title, msg) => events.Add(level + " " + title);
            using (Rig r = new Rig(-1, "~01310A => !01", "~012 => !01114", "~010 => !0104", "~011 => !01"))
            {
                CmdDebug p = new CmdDebug("WDT");
                // SetWDTTimer(10, 1) sends "~01310A": the enable flag 1, then the time as two hex
                // digits, so 10 becomes 0A.
                Assert.Equal(0, DIOProtocol.SetWDTTimer(r.io, ref p, 10, 1));
                // The get parses "!01114" as enable 1 followed by hex 14, so time becomes 20. The
                // value comes from the reply, not from the earlier set.
                Assert.Equal(0, DIOProtocol.GetWDTTimer(r.io, ref p, ref time, ref en));
                Assert.Equal(((short)20, (short)1), (time, en));
                // The DCON status reply "!0104" reads as true. The Modbus block reads coil 0x10D
                // as 0 and gets false.
                Assert.Equal(0, DIOProtocol.GetWDTStatus(r.io, ref p, ref status));
                Assert.True(status);
                Assert.Equal(0, DIOProtocol.ResetWDT(r.io, ref p));
                // a refused output while the host watchdog flag is set raises the event
                r.io.wdtTimeout = true;
                // WriteDO still sends "@01A5" while wdtTimeout is set. That request is not in the
                // table, so it is refused with 12, and the refusal raises a config event.
                r.io.module.doCh = 8;
                // EventCenter.ConfigEventRaised is reached through the type, so it is static. The
                // handler is attached only around the refused call and detached in finally, so it
                // cannot keep collecting events elsewhere.
                EventCenter.ConfigEventRaised += h;
                try { Assert.Equal(12, DIOProtocol.WriteDO(r.io, ref p, 0xA5)); }
                finally { EventCenter.ConfigEventRaised -= h; }
                Assert.Equal(new[] { "1 Host WDT Timeout" }, events);
                Assert.Equal(0, DIOProtocol.HostOK(r.io, ref p));
                // HostOK sends the unaddressed "~**" and marks the command as Broadcast.
                Assert.Equal((int)DCONCmdType.Broadcast, p.cmdType);
                // The check waits until Sent holds six entries, polling up to 100 times at 10 ms,
                // because the broadcast can be recorded after HostOK returns.
                for (int i = 0; i < 100 && r.Sent.Length < 6; i++) Thread.Sleep(10);
                Assert.Equal(new[] { "~01310A", "~012", "~010", "~011", "@01A5", "~**" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 06 01 E8 00 0A => 01 06 01 E8 00 0A", "01 0F 01 03 00 02 01 02 => 01 0F 01 03 00 02",
                "01 03 01 E8 00 01 => 01 03 02 00 0A", "01 01 01 04 00 01 => 01 01 01 01", "01 01 01 0D 00 01 => 01 01 01 00",
                "01 05 01 0D FF 00 => 01 05 01 0D FF 00", "01 46 00 => 01 46 00 37 30"))
            {
                CmdDebug p = new CmdDebug("WDT");
                // The Modbus set writes the time to holding register 0x1E8 with function 06. It
                // then writes two coils from 0x103 with data 02, so only coil 0x104 carries the
                // enable flag.
                Assert.Equal(0, DIOProtocol.SetWDTTimer(r.io, ref p, 10, 1));
                // The get reads register 0x1E8 (00 0A, which is 10) and coil 0x104 (01), so Modbus
                // returns the time exactly as set.
                Assert.Equal(0, DIOProtocol.GetWDTTimer(r.io, ref p, ref time, ref en));
                Assert.Equal(((short)10, (short)1), (time, en));
                Assert.Equal(0, DIOProtocol.GetWDTStatus(r.io, ref p, ref status));
                Assert.False(status);
                // Reset turns on coil 0x10D, the same coil the status read checks.
                Assert.Equal(0, DIOProtocol.ResetWDT(r.io, ref p));
                Assert.Equal(0, DIOProtocol.HostOK(r.io, ref p));
                // Modbus HostOK sends function 46 with sub-code 00. p.rec then holds only the
                // reply bytes after that echoed header, unspaced, as "3730".
                Assert.Equal("3730", p.rec);
                Assert.Equal(new[] { "01 06 01 E8 00 0A", "01 0F 01 03 00 02 01 02", "01 03 01 E8 00 01", "01 01 01 04 00 01",
                    "01 01 01 0D 00 01", "01 05 01 0D FF 00", "01 46 00" }, r.Sent);
            }
        }

        [Fact]
        public void DIReverseFlag_SetGet()
        {
            CmdDebug p = new CmdDebug("Reverse");
            short flag = 0;
            using (Rig r = new Rig(-1, "~01D04 => !01", "~01D => !0104"))
            {
                // The DCON reverse flag goes out as two hex digits after "~01D", and the reply
                // "!0104" reads back as 4.
                Assert.Equal(0, DIOProtocol.SetDIReverseFlag(r.io, ref p, 4));
                Assert.Equal(0, DIOProtocol.GetDIReverseFlag(r.io, ref p, ref flag));
                Assert.Equal(4, flag);
                Assert.Equal(new[] { "~01D04", "~01D" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 46 29 0C => 01 46 29", "01 46 2A => 01 46 2A 01"))
            {
                // Modbus uses function 46 with sub-code 29 to set and 2A to get. The result is the
                // reply's last byte, so 01 gives 1 whatever value was set.
                Assert.Equal(0, DIOProtocol.SetDIReverseFlag(r.io, ref p, 0x0C));
                Assert.Equal(0, DIOProtocol.GetDIReverseFlag(r.io, ref p, ref flag));
                Assert.Equal(1, flag);
                Assert.Equal(new[] { "01 46 29 0C", "01 46 2A" }, r.Sent);
            }
        }

        [Fact]
        public void PWMChannelSettings_SetGetSave()
        {
            CmdDebug p = new CmdDebug("PWM");
            float duty = 0;
            uint freq = 0;
            short mode = 0, trig = 0, sync = 0;
            int cnt = 0;
            // Every DCON PWM request names the channel after "$01C" and then a setting letter. The
            // letter alone reads that setting back, and "$01W" saves.
            using (Rig r = new Rig(-1, "$01C1D45.5 => !01", "$01C1D => !0145.5", "$01C1F001000 => !01", "$01C1F => !01001000",
                "$01C1M1 => !01", "$01C1M => !011", "$01C1P012C => !01", "$01C1P => !01012C", "$01C1T2 => !01", "$01C1T => !012",
                "$01C1N1 => !01", "$01C1N => !011", "$01W => !01"))
            {
                // Duty goes out as decimal text, so 45.5 becomes "D45.5". Frequency is six decimal
                // digits, "F001000", and the pulse count is four hex digits, "P012C" for 300.
                Assert.Equal(0, DIOProtocol.SetPWMDuty(r.io, ref p, 1, 45.5f));
                Assert.Equal(0, DIOProtocol.GetPWMDuty(r.io, ref p, 1, ref duty));
                Assert.Equal(0, DIOProtocol.SetPWMFrequency(r.io, ref p, 1, 1000));
                Assert.Equal(0, DIOProtocol.GetPWMFrequency(r.io, ref p, 1, ref freq));
                Assert.Equal(0, DIOProtocol.SetPWMContinueMode(r.io, ref p, 1, 1));
                Assert.Equal(0, DIOProtocol.GetPWMContinueMode(r.io, ref p, 1, ref mode));
                Assert.Equal(0, DIOProtocol.SetPWMPulseCount(r.io, ref p, 1, 300));
                Assert.Equal(0, DIOProtocol.GetPWMPulseCount(r.io, ref p, 1, ref cnt));
                Assert.Equal(0, DIOProtocol.SetPWMDITriggerConfig(r.io, ref p, 1, 2));
                Assert.Equal(0, DIOProtocol.GetPWMDITriggerConfig(r.io, ref p, 1, ref trig));
                Assert.Equal(0, DIOProtocol.SetPWMSynChannel(r.io, ref p, 1, 1));
                Assert.Equal(0, DIOProtocol.GetPWMSynChannel(r.io, ref p, 1, ref sync));
                Assert.Equal(0, DIOProtocol.SavePWMConfig(r.io, ref p));
                Assert.Equal((45.5f, 1000u, (short)1, 300, (short)2, (short)1), (duty, freq, mode, cnt, trig, sync));
                // Thirteen requests: six set/get pairs plus the save.
                Assert.Equal(13, r.Sent.Length);
            }
            using (Rig r = new Rig(3, "01 06 02 C1 01 C7 => 01 06 02 C1 01 C7", "01 03 02 C1 00 01 => 01 03 02 01 C7",
                "01 10 02 E2 00 02 04 86 A0 00 01 => 01 10 02 E2 00 02", "01 03 02 E2 00 02 => 01 03 04 86 A0 00 01",
                "01 05 03 61 FF 00 => 01 05 03 61 FF 00", "01 01 03 61 00 01 => 01 01 01 01",
                "01 06 03 21 01 2C => 01 06 03 21 01 2C", "01 03 03 21 00 01 => 01 03 02 01 2C",
                "01 05 03 81 FF 00 => 01 05 03 81 FF 00", "01 05 03 A1 00 00 => 01 05 03 A1 00 00", "01 01 03 80 00 08 => 01 01 01 02", "01 01 03 A0 00 08 => 01 01 01 00",
                "01 05 03 C1 FF 00 => 01 05 03 C1 FF 00", "01 01 03 C0 00 08 => 01 01 01 02", "01 05 01 20 FF 00 => 01 05 01 20 FF 00"))
            {
                // Modbus duty for channel 1 sits in register 0x2C1, scaled by ten, so 45.5 is
                // written as 455, that is 01 C7.
                Assert.Equal(0, DIOProtocol.SetPWMDuty(r.io, ref p, 1, 45.5f));
                Assert.Equal(0, DIOProtocol.GetPWMDuty(r.io, ref p, 1, ref duty));
                // Frequency 100000 is 0x186A0 and spans two registers starting at 0x2E2. Function
                // 10 writes the low word first: 86 A0, then 00 01. The get rebuilds the value in
                // the same order.
                Assert.Equal(0, DIOProtocol.SetPWMFrequency(r.io, ref p, 1, 100000));
                Assert.Equal(0, DIOProtocol.GetPWMFrequency(r.io, ref p, 1, ref freq));
                // For channel 1, continue mode is coil 0x361 and the pulse count is register
                // 0x321, 01 2C for 300.
                Assert.Equal(0, DIOProtocol.SetPWMContinueMode(r.io, ref p, 1, 1));
                Assert.Equal(0, DIOProtocol.GetPWMContinueMode(r.io, ref p, 1, ref mode));
                Assert.Equal(0, DIOProtocol.SetPWMPulseCount(r.io, ref p, 1, 300));
                Assert.Equal(0, DIOProtocol.GetPWMPulseCount(r.io, ref p, 1, ref cnt));
                // Trigger config 2 writes coil 0x381 ON and coil 0x3A1 OFF. The get reads 8 coils
                // from 0x380 and 8 from 0x3A0 and takes channel 1's bit from each (02 and 00) to
                // rebuild 2.
                Assert.Equal(0, DIOProtocol.SetPWMDITriggerConfig(r.io, ref p, 1, 2));
                Assert.Equal(0, DIOProtocol.GetPWMDITriggerConfig(r.io, ref p, 1, ref trig));
                // Sync turns on coil 0x3C1. The get reads 8 coils from 0x3C0, where byte 02 gives
                // channel 1 the value 1. The save turns on coil 0x120.
                Assert.Equal(0, DIOProtocol.SetPWMSynChannel(r.io, ref p, 1, 1));
                Assert.Equal(0, DIOProtocol.GetPWMSynChannel(r.io, ref p, 1, ref sync));
                Assert.Equal(0, DIOProtocol.SavePWMConfig(r.io, ref p));
                Assert.Equal((45.5f, 100000u, (short)1, 300, (short)2, (short)1), (duty, freq, mode, cnt, trig, sync));
                // Fifteen requests: the trigger set and get each need two frames, and the other
                // jobs need one.
                Assert.Equal(15, r.Sent.Length);
                Assert.Equal("01 06 02 C1 01 C7", r.Sent[0]);
            }
        }

        [Fact]
        public void PWMRun_Start_SyncStart_Status()
        {
            CmdDebug p = new CmdDebug("PWMRun");
            byte[] pwm = new byte[2], di = new byte[4];
            using (Rig r = new Rig(-1, "@01DO01 => !01", "$01Y1 => !01", "@01DI => !010305"))
            {
                r.io.module.pwmCh = 2;
                r.io.module.diCh = 4;
                // SetPWMStart takes a channel mask. Over DCON, 1 goes out as "@01DO01". Over
                // Modbus, mask 2 writes two coils from address 0 with data 02.
                Assert.Equal(0, DIOProtocol.SetPWMStart(r.io, ref p, 1));
                Assert.Equal(0, DIOProtocol.SyncPWMStart(r.io, ref p, 1));
                // The reply "!010305" splits into PWM byte 03 and DI byte 05. Each is spread least
                // significant first over pwmCh and diCh entries, giving {1,1} and {1,0,1,0}.
                Assert.Equal(0, DIOProtocol.GetPWMDIOStatus(r.io, ref p, pwm, di));
                Assert.Equal(new byte[] { 1, 1 }, pwm);
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, di);
                Assert.Equal(new[] { "@01DO01", "$01Y1", "@01DI" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 0F 00 00 00 02 01 02 => 01 0F 00 00 00 02", "01 05 01 21 FF 00 => 01 05 01 21 FF 00",
                "01 01 00 00 00 02 => 01 01 01 02", "01 01 00 20 00 04 => 01 01 01 0A"))
            {
                r.io.module.pwmCh = 2;
                r.io.module.diCh = 4;
                Assert.Equal(0, DIOProtocol.SetPWMStart(r.io, ref p, 2));
                // Over Modbus, the sync start for channel 1 turns on coil 0x121.
                Assert.Equal(0, DIOProtocol.SyncPWMStart(r.io, ref p, 1));
                // Status reads PWM coils from 0 and DI coils from 0x20. Byte 02 gives {0,1} and
                // byte 0A gives {0,1,0,1}.
                Assert.Equal(0, DIOProtocol.GetPWMDIOStatus(r.io, ref p, pwm, di));
                Assert.Equal(new byte[] { 0, 1 }, pwm);
                Assert.Equal(new byte[] { 0, 1, 0, 1 }, di);
                Assert.Equal(new[] { "01 0F 00 00 00 02 01 02", "01 05 01 21 FF 00", "01 01 00 00 00 02", "01 01 00 20 00 04" }, r.Sent);
            }
        }

        [Fact]
        public void DIChannelEnable_SetGet_StatusIsHex()
        {
            using (Rig r = new Rig(-1, "$01DA5 => !01", "$01D => !01A5"))
            {
                r.io.module.diCh = 8;
                CmdDebug p = new CmdDebug("EnableDI");
                uint st = 0;
                byte[] bits = new byte[8];
                // This job pair is DCON only; the unserved test gets 13 over Modbus. The mask goes
                // out and comes back as two hex digits, so "A5" reads as 0xA5, not decimal.
                Assert.Equal(0, DIOProtocol.EnableDICh(r.io, ref p, 0xA5));
                Assert.Equal(0, DIOProtocol.GetEnableDICh(r.io, ref p, ref st, bits));
                Assert.Equal(0xA5u, st);
                Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, bits);
                Assert.Equal(new[] { "$01DA5", "$01D" }, r.Sent);
            }
        }

        [Fact]
        public void DIConnectionAndOnDelay_SetGet()
        {
            CmdDebug p = new CmdDebug("Conn");
            short flag = -1, delay = 0;
            using (Rig r = new Rig(-1, "$01LC01 => !01", "$01LC1 => !011", "$01LC20100 => !01", "$01LC3 => !010100"))
            {
                // DCON uses "$01LC" plus a digit: 0 sets the connection flag, 1 reads it, 2 sets
                // the ON delay as four decimal digits (100 as "0100"), and 3 reads it.
                Assert.Equal(0, DIOProtocol.SetDIConnection(r.io, ref p, 1));
                Assert.Equal(0, DIOProtocol.GetDIConnection(r.io, ref p, ref flag));
                Assert.Equal(0, DIOProtocol.SetONDelayTime(r.io, ref p, 100));
                Assert.Equal(0, DIOProtocol.GetONDelayTime(r.io, ref p, ref delay));
                Assert.Equal(((short)1, (short)100), (flag, delay));
                Assert.Equal(new[] { "$01LC01", "$01LC1", "$01LC20100", "$01LC3" }, r.Sent);
            }
            using (Rig r = new Rig(3, "01 05 01 11 00 00 => 01 05 01 11 00 00", "01 01 01 11 00 01 => 01 01 01 00",
                "01 06 01 F1 00 64 => 01 06 01 F1 00 64", "01 03 01 F1 00 01 => 01 03 02 00 64"))
            {
                // Modbus keeps the connection flag in coil 0x111, written 00 00 for 0, and the
                // delay in holding register 0x1F1, where 00 64 is 100.
                Assert.Equal(0, DIOProtocol.SetDIConnection(r.io, ref p, 0));
                Assert.Equal(0, DIOProtocol.GetDIConnection(r.io, ref p, ref flag));
                Assert.Equal(0, DIOProtocol.SetONDelayTime(r.io, ref p, 100));
                Assert.Equal(0, DIOProtocol.GetONDelayTime(r.io, ref p, ref delay));
                Assert.Equal(((short)0, (short)100), (flag, delay));
                Assert.Equal(new[] { "01 05 01 11 00 00", "01 01 01 11 00 01", "01 06 01 F1 00 64", "01 03 01 F1 00 01" }, r.Sent);
            }
        }

        [Fact]
        public void SlotPowerOnSuppression_DisableAndStatus()
        {
            using (Rig r = Slot("~01S25PC => !01", "~01S24PS => !011"))
            {
                CmdDebug p = new CmdDebug("PowerOnValue");
                short s = 0;
                // Both jobs need a slot module; a standalone CIO gets 13 in the unserved test.
                // Their requests carry the slot after "S".
                Assert.Equal(0, DIOProtocol.DisablePowerOnValue(r.io, ref p));
                Assert.Equal(0, DIOProtocol.GetPowerONStatus(r.io, ref p, ref s));
                Assert.Equal(1, s);
                // For DCON, p.rec keeps the raw reply text, and the status 1 is taken from the
                // digit after "!01".
                Assert.Equal("!011", p.rec);
                Assert.Equal(new[] { "~01S25PC", "~01S24PS" }, r.Sent);
            }
        }

        [Fact]
        public void SlotUIOConfig_GetReadsHex()
        {
            using (Rig r = Slot("#01S2U00FF => >", "$01S2U2 => !0100FF"))
            {
                r.io.module.doCh = 16;
                CmdDebug p = new CmdDebug("UIO");
                ushort cfg = 0;
                byte[] bits = new byte[16];
                // The set is a '#' request whose accepted reply is ">". The get's reply "!0100FF"
                // is read as hex 0x00FF and spread least significant first over 16 entries.
                Assert.Equal(0, DIOProtocol.SetUIOConfig(r.io, ref p, 0x00FF));
                Assert.Equal(0, DIOProtocol.GetUIOConfig(r.io, ref p, ref cfg, bits));
                Assert.Equal(0x00FF, cfg);
                Assert.Equal(new byte[] { 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0, 0 }, bits);
                Assert.Equal(new[] { "#01S2U00FF", "$01S2U2" }, r.Sent);
            }
        }

        [Fact]
        public void Offline_SetsAreStoredAndGetsReturnThem()
        {
            // With isOffline and no rig, sets are kept in memory and later gets return them
            // without sending a request.
            CIO io = new CIO { isOffline = true };
            io.module.doCh = 8;
            CmdDebug p = new CmdDebug("Offline");
            uint v = 0;
            short a = 0, b = 0;
            float duty = 0;
            Assert.Equal(0, DIOProtocol.SetDOPowerON(io, ref p, 0xA5));
            Assert.Equal(0, DIOProtocol.GetDOPowerON(io, ref p, ref v, new byte[8]));
            Assert.Equal(0xA5u, v);
            Assert.Equal(0, DIOProtocol.SetSafeValue(io, ref p, 0x5A));
            Assert.Equal(0, DIOProtocol.GetDOSafeValue(io, ref p, ref v, new byte[8]));
            Assert.Equal(0x5Au, v);
            io.module.doCh = 2;    // one digit, stored as "0V00"
            // doCh is changed to 2 before these sets, so the stored text is narrower, yet each
            // value still round-trips.
            Assert.Equal(0, DIOProtocol.SetDOPowerON(io, ref p, 0x2));
            Assert.Equal(0, DIOProtocol.GetDOPowerON(io, ref p, ref v, new byte[8]));
            Assert.Equal(0x2u, v);
            Assert.Equal(0, DIOProtocol.SetSafeValue(io, ref p, 0x1));
            Assert.Equal(0, DIOProtocol.GetDOSafeValue(io, ref p, ref v, new byte[8]));
            Assert.Equal(0x1u, v);
            io.module.doCh = 8;
            Assert.Equal(0, DIOProtocol.SetWDTTimer(io, ref p, 30, 1));
            Assert.Equal(0, DIOProtocol.GetWDTTimer(io, ref p, ref a, ref b));
            Assert.Equal(((short)30, (short)1), (a, b));
            Assert.Equal(0, DIOProtocol.SetDIReverseFlag(io, ref p, 4));
            Assert.Equal(0, DIOProtocol.GetDIReverseFlag(io, ref p, ref a));
            Assert.Equal(4, a);
            Assert.Equal(0, DIOProtocol.SetPWMDuty(io, ref p, 2, 12.5f));
            Assert.Equal(0, DIOProtocol.GetPWMDuty(io, ref p, 2, ref duty));
            // The float duty 12.5 round-trips exactly through offline storage.
            Assert.Equal(12.5f, duty);
            Assert.Equal(0, DIOProtocol.SetPWMDITriggerConfig(io, ref p, 2, 2));
            Assert.Equal(0, DIOProtocol.GetPWMDITriggerConfig(io, ref p, 2, ref a));
            Assert.Equal(2, a);
        }

        [Fact]
        public void Errors_WrongLeadCharIs12()
        {
            using (Rig r = new Rig(-1))   // every request gets "?01"
            {
                // Each refused job still sends exactly one request, as the Sent list shows. With 8
                // channels, ReadDI sends the same "@01" as ReadDO.
                r.io.module.doCh = 8;
                r.io.module.diCh = 8;
                CmdDebug p = new CmdDebug("Refused");
                uint v = 0;
                short s = 0;
                ushort u = 0;
                bool st = false;
                // 12 is returned whenever the reply's first character is not the one the job
                // expects, whether it expects "!" or ">".
                Assert.Equal(12, DIOProtocol.WriteDO(r.io, ref p, 1));
                Assert.Equal(12, DIOProtocol.WriteDOBit(r.io, ref p, 10, 1));
                Assert.Equal(12, DIOProtocol.ReadDO(r.io, ref p, ref v, new byte[8]));
                Assert.Equal(12, DIOProtocol.GetDOPowerON(r.io, ref p, ref v, new byte[8]));
                Assert.Equal(12, DIOProtocol.ReadDI(r.io, ref p, ref v, new byte[8]));
                Assert.Equal(12, DIOProtocol.ReadDICnt(r.io, ref p, 0, ref v));
                Assert.Equal(12, DIOProtocol.ReadDILatch(r.io, ref p, 0, ref v, new byte[8]));
                Assert.Equal(12, DIOProtocol.GetWDTStatus(r.io, ref p, ref st));
                Assert.Equal(12, DIOProtocol.SetPWMStart(r.io, ref p, 1));
                Assert.Equal(12, DIOProtocol.SyncPWMStart(r.io, ref p, 1));
                Assert.Equal(12, DIOProtocol.GetEnableDICh(r.io, ref p, ref v, new byte[8]));
                Assert.Equal(12, DIOProtocol.SetDIConnection(r.io, ref p, 1));
                Assert.Equal(12, DIOProtocol.GetDIConnection(r.io, ref p, ref s));
                Assert.Equal(12, DIOProtocol.SetONDelayTime(r.io, ref p, 100));
                Assert.Equal(12, DIOProtocol.GetONDelayTime(r.io, ref p, ref s));
                // The slot settings are applied only now, so the UIO jobs, which return 13 for a
                // standalone module, reach the wire and send "#01S2U00FF" and "$01S2U2".
                r.io.module.moduleType = 5;
                r.io.slotLocate = 2;
                r.io.module.doCh = 16;
                Assert.Equal(12, DIOProtocol.SetUIOConfig(r.io, ref p, 0x00FF));
                Assert.Equal(12, DIOProtocol.GetUIOConfig(r.io, ref p, ref u, new byte[16]));
                Assert.Equal(new[] { "@0101", "#01B201", "@01", "~014P", "@01", "#010", "$01L0", "~010", "@01DO01", "$01Y1",
                    "$01D", "$01LC01", "$01LC1", "$01LC20100", "$01LC3", "#01S2U00FF", "$01S2U2" }, r.Sent);
            }
        }

        [Fact]
        public void Errors_UnservedProtocolOrModuleIs13_MissingOfflineEntryIs15()
        {
            CmdDebug p = new CmdDebug("Unserved");
            uint v = 0;
            short s = 0;
            ushort u = 0;
            float duty = 0;
            CIO modbus = new CIO { useProtocol = 3 };
            // These 13 results come back without any rig, so they are decided from useProtocol and
            // the module settings alone.
            Assert.Equal(13, DIOProtocol.EnableDICh(modbus, ref p, 1));
            Assert.Equal(13, DIOProtocol.GetEnableDICh(modbus, ref p, ref v, new byte[8]));
            CIO single = new CIO { useProtocol = -1 };   // slot-only jobs refuse a standalone module
            Assert.Equal(13, DIOProtocol.DisablePowerOnValue(single, ref p));
            Assert.Equal(13, DIOProtocol.GetPowerONStatus(single, ref p, ref s));
            Assert.Equal(13, DIOProtocol.SetUIOConfig(single, ref p, 1));
            Assert.Equal(13, DIOProtocol.GetUIOConfig(single, ref p, ref u, new byte[8]));
            // Offline storage depends on the slot, so with nothing set for slot 6, every get below
            // finds no entry.
            CIO off = new CIO { isOffline = true, slotLocate = 6 };   // nothing stored for slot 6
            off.module.doCh = 8;
            // 15 means an offline get found no stored value for this module. It is returned for
            // DO, power-on, safe value, watchdog, reverse flag and PWM duty alike.
            Assert.Equal(15, DIOProtocol.ReadDO(off, ref p, ref v, new byte[8]));
            Assert.Equal(15, DIOProtocol.GetDOPowerON(off, ref p, ref v, new byte[8]));
            Assert.Equal(15, DIOProtocol.GetDOSafeValue(off, ref p, ref v, new byte[8]));
            Assert.Equal(15, DIOProtocol.GetWDTTimer(off, ref p, ref s, ref s));
            Assert.Equal(15, DIOProtocol.GetDIReverseFlag(off, ref p, ref s));
            Assert.Equal(15, DIOProtocol.GetPWMDuty(off, ref p, 0, ref duty));
        }
    }
}
