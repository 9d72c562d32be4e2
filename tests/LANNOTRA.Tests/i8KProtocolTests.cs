using System;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class i8KProtocolTests
    {
        /// <summary>
        /// Also sets moduleType 5; slotLocate 2 is what yields the "S2" in requests such as
        /// "$01S2B".
        /// </summary>
        private static Rig Slot2(params string[] table)
        {
            Rig r = new Rig(-1, table);
            r.io.slotLocate = 2;
            r.io.module.moduleType = 5;
            return r;
        }

        [Fact]
        public void SlotConfig_SetGetAndJumper()
        {
            // Table lines are listed in the order the calls below send them.
            using (Rig r = Slot2("$01S2A030A => !01", "$01S2C1A050D => !01", "$01S2B => !011A0A", "$01S2J => !011"))
            {
                CmdDebug p = new CmdDebug("Set8KConfig");
                short tt = 0, ff = 0, jmp = 0;
                // Channel -1 addresses the whole slot: "A", then type 03 and format 0A as two hex
                // digits each; channel 1 puts "C1" before the same command.
                Assert.Equal(0, i8KProtocol.Set8KConfig(r.io, ref p, -1, 0x03, 0x0A));
                Assert.Equal(0, i8KProtocol.Set8KConfig(r.io, ref p, 1, 0x05, 0x0D));
                // "!011A0A" splits after "!01" into two hex bytes: type 0x1A and format 0x0A = 10.
                Assert.Equal(0, i8KProtocol.Get8KConfig(r.io, ref p, -1, ref tt, ref ff));
                Assert.Equal(0x1A, tt);
                Assert.Equal(10, ff);
                // "!011" gives jumper 1.
                Assert.Equal(0, i8KProtocol.Get_8017H_Jump(r.io, ref p, ref jmp));
                Assert.Equal(1, jmp);
                Assert.Equal(new[] { "$01S2A030A", "$01S2C1A050D", "$01S2B", "$01S2J" }, r.Sent);
            }
        }

        [Fact]
        public void RackDiscoveryAndSlotSelection()
        {
            using (Rig r = Slot2("$01T2 => >3F333333", "$01T => !017H5TFF17", "$01T1 => !0117182433",
                "$01T3 => !01FFFFFF055FFFFFFFFFFFFFFF", "$01S2N => !015", "$01Z2 => !01"))
            {
                CmdDebug p = new CmdDebug("GetSlotType");
                SlotIO s = new SlotIO();
                string slotid = "";
                // ">3F333333" holds one hex digit per slot, so slot 1 reads F = 15 and the other
                // seven read 3.
                Assert.Equal(0, i8KProtocol.GetSlotType(r.io, ref p, s));
                Assert.Equal(new short[] { 3, 15, 3, 3, 3, 3, 3, 3 }, s.type);
                // Parts 0 and 1 go out as "$01T" and "$01T1" and together fill the id array
                // asserted after them; part 2 below goes out as "$01T3".
                Assert.Equal(0, i8KProtocol.GetSlotIO(r.io, ref p, s, 0));
                Assert.Equal(0, i8KProtocol.GetSlotIO(r.io, ref p, s, 1));
                Assert.Equal(new short[] { 127, 0, 0, 17, 17, 18, 24, 33 }, s.id);
                // The part 2 reply reads as eight three-character fields; only slot 2 carries a
                // value, 055 = 55, and the FFF slots keep their earlier ids, so 127 and 0 stay.
                Assert.Equal(0, i8KProtocol.GetSlotIO(r.io, ref p, s, 2));
                Assert.Equal(new short[] { 127, 0, 55, 17, 17, 18, 24, 33 }, s.id);
                // "!015" leaves the text "5".
                Assert.Equal(0, i8KProtocol.GetMCURealSlotID(r.io, ref p, ref slotid));
                Assert.Equal("5", slotid);
                // Sends "$01Z2", the slot number coming from slotLocate.
                Assert.Equal(0, i8KProtocol.WINChangeToSlot(r.io, ref p));
                Assert.Equal(new[] { "$01T2", "$01T", "$01T1", "$01T3", "$01S2N", "$01Z2" }, r.Sent);
            }
        }

        [Fact]
        public void WatchdogEeprom_WriteReadEnable()
        {
            // Watchdog commands use "~" with no slot, so a plain Rig suffices.
            using (Rig r = new Rig(-1, "~01E1052C => !01", "~01E005 => !012C", "~01E3 => !01", "~01E2 => !01"))
            {
                CmdDebug p = new CmdDebug("WriteWDTEEP");
                short data = 0;
                // "~01E1", then address 05 and data 2C as two hex digits each; ReadWDTEEP sends
                // "~01E0" plus 05 and parses "!012C" into 0x2C.
                Assert.Equal(0, i8KProtocol.WriteWDTEEP(r.io, ref p, 5, 0x2C));
                Assert.Equal(0, i8KProtocol.ReadWDTEEP(r.io, ref p, 5, ref data));
                Assert.Equal(0x2C, data);
                // Enable state 0 goes out as "E3" and state 1 as "E2", not the digit itself.
                Assert.Equal(0, i8KProtocol.SetWDTEEP_Enstatus(r.io, ref p, 0));
                Assert.Equal(0, i8KProtocol.SetWDTEEP_Enstatus(r.io, ref p, 1));
                Assert.Equal(new[] { "~01E1052C", "~01E005", "~01E3", "~01E2" }, r.Sent);
            }
        }

        [Fact]
        public void ControllerControl_TerminateAndCount()
        {
            using (Rig r = new Rig(-1, "$01EX1 => !01", "$01ETT1 => !01", "$01ETT0 => !01"))
            {
                CmdDebug p = new CmdDebug("TerminateWinPac");
                // Sends "$01EX1"; Enable30Count appends its 1 or 0 to "$01ETT".
                Assert.Equal(0, i8KProtocol.TerminateWinPac(r.io, ref p));
                Assert.Equal(0, i8KProtocol.Enable30Count(r.io, ref p, 1));
                Assert.Equal(0, i8KProtocol.Enable30Count(r.io, ref p, 0));
                Assert.Equal(new[] { "$01EX1", "$01ETT1", "$01ETT0" }, r.Sent);
            }
        }

        [Fact]
        public void SystemKeysAndLeds()
        {
            using (Rig r = new Rig(-1, "~01K => !010110", "~01KC3 => !01", "~01LR => !01101", "~01L21 => !01"))
            {
                CmdDebug p = new CmdDebug("Get8KSystemKey");
                short[] keys = new short[4];
                short[] leds = new short[3];
                // "!010110" gives one digit per key into keys; Get8KLED reads "!01101" the same
                // way into three LEDs.
                Assert.Equal(0, i8KProtocol.Get8KSystemKey(r.io, ref p, keys));
                Assert.Equal(new short[] { 0, 1, 1, 0 }, keys);
                // Key code 3 is appended to "KC".
                Assert.Equal(0, i8KProtocol.Set8KSystemKey(r.io, ref p, 3));
                Assert.Equal(0, i8KProtocol.Get8KLED(r.io, ref p, leds));
                Assert.Equal(new short[] { 1, 0, 1 }, leds);
                // LED number 2 then state 1, giving "~01L21".
                Assert.Equal(0, i8KProtocol.Set8KLED(r.io, ref p, 2, 1));
                Assert.Equal(new[] { "~01K", "~01KC3", "~01LR", "~01L21" }, r.Sent);
            }
        }

        [Fact]
        public void FiveDigitDisplay()
        {
            using (Rig r = new Rig(-1, "~01DR => !01-12.5", "~01DV-1234 => !01", "~01DMS => !01", "~01DMU => !01"))
            {
                CmdDebug p = new CmdDebug("Get8K5LED");
                string[] led5 = new string[5];
                // "-12.5" is split one character per element, the decimal point taking its own, so
                // the five elements hold "-", "1", "2", ".", "5".
                Assert.Equal(0, i8KProtocol.Get8K5LED(r.io, ref p, led5));
                Assert.Equal(new[] { "-", "1", "2", ".", "5" }, led5);
                // The display text is appended unchanged after "DV".
                Assert.Equal(0, i8KProtocol.Set8K5LED(r.io, ref p, "-1234"));
                // Mode 0 sends "DMS" and mode 1 sends "DMU".
                Assert.Equal(0, i8KProtocol.Set8K5LEDMode(r.io, ref p, 0));
                Assert.Equal(0, i8KProtocol.Set8K5LEDMode(r.io, ref p, 1));
                Assert.Equal(new[] { "~01DR", "~01DV-1234", "~01DMS", "~01DMU" }, r.Sent);
            }
        }

        [Fact]
        public void ControllerInformation()
        {
            using (Rig r = new Rig(-1, "$01B => !01Mar 20 2012 18:51:49", "$01X0 => !011.0.3", "$01XTI => !01192.168.0.10",
                "$01XTM => !01255.255.255.0", "$01XTG => !01192.168.0.1"))
            {
                CmdDebug p = new CmdDebug("GetBuidDate");
                string build = "", os = "", ip = "", mask = "", gw = "";
                // The text after "!01" comes back verbatim; GetETConfig picks "XTI", "XTM" or
                // "XTG" for item 0, 1 or 2.
                Assert.Equal(0, i8KProtocol.GetBuidDate(r.io, ref p, ref build));
                Assert.Equal("Mar 20 2012 18:51:49", build);
                Assert.Equal(0, i8KProtocol.GetOSDate(r.io, ref p, ref os));
                Assert.Equal("1.0.3", os);
                Assert.Equal(0, i8KProtocol.GetETConfig(r.io, ref p, 0, ref ip));
                Assert.Equal(0, i8KProtocol.GetETConfig(r.io, ref p, 1, ref mask));
                Assert.Equal(0, i8KProtocol.GetETConfig(r.io, ref p, 2, ref gw));
                Assert.Equal(new[] { "192.168.0.10", "255.255.255.0", "192.168.0.1" }, new[] { ip, mask, gw });
                Assert.Equal(new[] { "$01B", "$01X0", "$01XTI", "$01XTM", "$01XTG" }, r.Sent);
            }
        }

        [Fact]
        public void AlarmConfiguration_SetAndGet()
        {
            using (Rig r = Slot2("$01S2C1AHM => !01", "$01S2C1AL => !01L", "$01S2C1AHEE => !01", "$01S2C1ALE => !01D",
                "$01S2C1AHCS3CC => !01", "$01S2C1ALCS*C* => !01", "$01S2C1RHC => !01S3CC", "$01S2C1RLC => !01S*C*",
                "$01S2C1AHU+10.000 => !01", "$01S2C1ALU+04.000 => !01", "$01S2C1AHU-02.250 => !01",
                "$01S2C1RHU => !01+10.000"))
            {
                CmdDebug p = new CmdDebug("Set_8K_AlarmMode");
                short mode = -1, en = -1, slot = 0, ch = 0, lslot = 0, lch = 0;
                float limit = 0;
                // Arguments are channel, high (1) or low (0), then the value: this sends "AHM" on
                // channel 1, and the low get sends "AL" and reads reply letter "L" as mode 2.
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmMode(r.io, ref p, 1, 1, 1));
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmMode(r.io, ref p, 1, 0, ref mode));
                Assert.Equal(2, mode);
                // Enabling the high alarm sends "AHEE"; the low get reads reply "D" as 0.
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmEnStatus(r.io, ref p, 1, 1, 1));
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmEnStatus(r.io, ref p, 1, 0, ref en));
                Assert.Equal(0, en);
                // Slot 3 and channel 12 go out as "S3" and hex "CC"; slot -1 writes "*" for both
                // slot and channel, and the gets read "S*C*" back as -1, -1.
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmConnection(r.io, ref p, 1, 1, 3, 12));
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmConnection(r.io, ref p, 1, 0, -1, 0));
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmConnection(r.io, ref p, 1, 1, ref slot, ref ch));
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmConnection(r.io, ref p, 1, 0, ref lslot, ref lch));
                Assert.Equal(new short[] { 3, 12, -1, -1 }, new[] { slot, ch, lslot, lch });
                // clamped to the range of the type code, written with its decimals
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmLimit(r.io, ref p, 1, 0x08, 1, 12.5f));
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmLimit(r.io, ref p, 1, 0x07, 0, 1.5f));
                Assert.Equal(0, i8KProtocol.Set_8K_AlarmLimit(r.io, ref p, 1, 0x0D, 1, -2.25f));
                // "!01+10.000" parses to 10, and p.rec keeps the whole reply including "!01".
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmLimit(r.io, ref p, 1, 1, ref limit));
                Assert.Equal(10f, limit);
                Assert.Equal("!01+10.000", p.rec);
                Assert.Equal(new[] { "$01S2C1AHM", "$01S2C1AL", "$01S2C1AHEE", "$01S2C1ALE", "$01S2C1AHCS3CC",
                    "$01S2C1ALCS*C*", "$01S2C1RHC", "$01S2C1RLC", "$01S2C1AHU+10.000", "$01S2C1ALU+04.000",
                    "$01S2C1AHU-02.250", "$01S2C1RHU" }, r.Sent);
            }
        }

        [Fact]
        public void AlarmMonitoring_StatusAndClearLatch()
        {
            using (Rig r = Slot2("$01S2C1S => !0110", "$01S2C1CH => !01", "$01S2C1CL => !01"))
            {
                CmdDebug p = new CmdDebug("Get_8K_AlarmStatus");
                short hi = 0, lo = 1;
                // "!0110" gives high 1 and low 0; lo starts at 1, so the 0 shows it was written.
                Assert.Equal(0, i8KProtocol.Get_8K_AlarmStatus(r.io, ref p, 1, ref hi, ref lo));
                Assert.Equal(1, hi);
                Assert.Equal(0, lo);
                // 1 clears the high latch with "CH" and 0 the low one with "CL".
                Assert.Equal(0, i8KProtocol.Clear_8K_AlarmLatch(r.io, ref p, 1, 1));
                Assert.Equal(0, i8KProtocol.Clear_8K_AlarmLatch(r.io, ref p, 1, 0));
                Assert.Equal(new[] { "$01S2C1S", "$01S2C1CH", "$01S2C1CL" }, r.Sent);
            }
        }

        [Fact]
        public void WrongLeadCharacter_Is12()
        {
            // every request gets "?01" from the stand-in; GetSlotType wants '>', so '!' is wrong there
            using (Rig r = Slot2("$01T2 => !013F33"))
            {
                // One CmdDebug and shared ref locals serve every call, since only the return codes
                // are checked.
                CmdDebug p = new CmdDebug("X");
                short v = 0;
                float f = 0;
                string s = "";
                SlotIO slots = new SlotIO();
                // 12 is expected from setters and getters alike, whatever each one would have
                // parsed.
                Assert.Equal(12, i8KProtocol.Set8KConfig(r.io, ref p, -1, 3, 10));
                Assert.Equal(12, i8KProtocol.Get8KConfig(r.io, ref p, -1, ref v, ref v));
                Assert.Equal(12, i8KProtocol.Get_8017H_Jump(r.io, ref p, ref v));
                Assert.Equal(12, i8KProtocol.GetSlotType(r.io, ref p, slots));
                Assert.Equal(12, i8KProtocol.GetSlotIO(r.io, ref p, slots, 0));
                Assert.Equal(12, i8KProtocol.GetSlotIO(r.io, ref p, slots, 1));
                Assert.Equal(12, i8KProtocol.GetSlotIO(r.io, ref p, slots, 2));
                Assert.Equal(12, i8KProtocol.GetMCURealSlotID(r.io, ref p, ref s));
                Assert.Equal(12, i8KProtocol.WINChangeToSlot(r.io, ref p));
                Assert.Equal(12, i8KProtocol.WriteWDTEEP(r.io, ref p, 5, 1));
                Assert.Equal(12, i8KProtocol.ReadWDTEEP(r.io, ref p, 5, ref v));
                Assert.Equal(12, i8KProtocol.SetWDTEEP_Enstatus(r.io, ref p, 1));
                Assert.Equal(12, i8KProtocol.TerminateWinPac(r.io, ref p));
                Assert.Equal(12, i8KProtocol.Enable30Count(r.io, ref p, 1));
                Assert.Equal(12, i8KProtocol.Get8KSystemKey(r.io, ref p, new short[4]));
                Assert.Equal(12, i8KProtocol.Set8KSystemKey(r.io, ref p, 1));
                Assert.Equal(12, i8KProtocol.Get8KLED(r.io, ref p, new short[3]));
                Assert.Equal(12, i8KProtocol.Set8KLED(r.io, ref p, 1, 1));
                Assert.Equal(12, i8KProtocol.Get8K5LED(r.io, ref p, new string[5]));
                Assert.Equal(12, i8KProtocol.Set8K5LED(r.io, ref p, "12345"));
                Assert.Equal(12, i8KProtocol.Set8K5LEDMode(r.io, ref p, 1));
                Assert.Equal(12, i8KProtocol.GetBuidDate(r.io, ref p, ref s));
                Assert.Equal(12, i8KProtocol.GetOSDate(r.io, ref p, ref s));
                Assert.Equal(12, i8KProtocol.GetETConfig(r.io, ref p, 0, ref s));
                Assert.Equal(12, i8KProtocol.Set_8K_AlarmMode(r.io, ref p, 1, 1, 0));
                Assert.Equal(12, i8KProtocol.Get_8K_AlarmMode(r.io, ref p, 1, 1, ref v));
                Assert.Equal(12, i8KProtocol.Set_8K_AlarmEnStatus(r.io, ref p, 1, 1, 1));
                Assert.Equal(12, i8KProtocol.Get_8K_AlarmEnStatus(r.io, ref p, 1, 1, ref v));
                Assert.Equal(12, i8KProtocol.Set_8K_AlarmConnection(r.io, ref p, 1, 1, 3, 2));
                Assert.Equal(12, i8KProtocol.Get_8K_AlarmConnection(r.io, ref p, 1, 1, ref v, ref v));
                Assert.Equal(12, i8KProtocol.Set_8K_AlarmLimit(r.io, ref p, 1, 0x08, 1, 1f));
                Assert.Equal(12, i8KProtocol.Get_8K_AlarmLimit(r.io, ref p, 1, 1, ref f));
                Assert.Equal(12, i8KProtocol.Get_8K_AlarmStatus(r.io, ref p, 1, ref v, ref v));
                Assert.Equal(12, i8KProtocol.Clear_8K_AlarmLatch(r.io, ref p, 1, 1));
                // 34 calls above and 34 requests asserted, matching one request per call as in the
                // passing tests.
                Assert.Equal(34, r.Sent.Length);
            }
        }
    }
}
