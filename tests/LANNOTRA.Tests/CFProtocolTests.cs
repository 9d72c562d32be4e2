/*
 * Each test runs a group of CFProtocol Set and Get pairs through a DCON Rig and then a Modbus Rig,
 * checking the decoded values and the exact requests left in Sent. Later tests cover slot modules,
 * offline storage and error codes. A slot module (moduleType 5 with a slotLocate) sends its own
 * command form. Offline calls write and read OffLineIO entries keyed by slot and setting name, and
 * a live read by a CIO with a slotLocate refreshes that entry. Over Modbus, values wider than 16
 * bits span two registers, low word first, and per-channel flags are coil bytes with one bit per
 * channel.
 */
using System;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The counter/frequency jobs of CFProtocol over the module stand-in: DCON over TCP (-1) and
    /// Modbus TCP (3), and the offline store.
    /// </summary>
    public class CFProtocolTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test method, so this CmdDebug starts fresh in
        /// every test; within a test, each call overwrites its cmd and rec.
        /// </summary>
        private CmdDebug p = new CmdDebug("CF");

        [Fact]
        public void Counts()
        {
            int v = 0; float f = 0; short o = 0;
            // Worked replies: "#013" reads channel 3, whose ">00000070196" is decimal 70196;
            // "#012" with fmt 1 reads ">0001ABCD" as hex 0x1ABCD; "#010" gives the float 1.5 from
            // "0001.500".
            using (Rig r = new Rig(-1, "#013 => >00000070196", "#012 => >0001ABCD", "#010 => >0001.500", "$0171 => !013", "$0162 => !01"))
            {
                r.io.module.cfCh = 2; r.io.module.ID = "7080";
                Assert.Equal(0, CFProtocol.GetCounter_Freq_CF(r.io, ref p, 3, 0, ref v));
                Assert.Equal(70196, v);
                Assert.Equal(0, CFProtocol.GetCounter_Freq_CF(r.io, ref p, 2, 1, ref v));
                Assert.Equal(0x1ABCD, v);
                Assert.Equal(0, CFProtocol.FloatFreq_CF(r.io, ref p, 0, ref f));
                Assert.Equal(1.5f, f);
                // the same reply on a host whose decimal separator is ','
                System.Globalization.CultureInfo host = System.Globalization.CultureInfo.CurrentCulture;
                // de-DE writes 1.5 as "1,5", so getting 1.5 from "0001.500" again shows the float
                // parse ignores the host culture; finally restores the host culture.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { f = 0; Assert.Equal(0, CFProtocol.FloatFreq_CF(r.io, ref p, 0, ref f)); }
                finally { System.Globalization.CultureInfo.CurrentCulture = host; }
                Assert.Equal(1.5f, f);
                // "$0171" answers "!013", decoded as 3.
                Assert.Equal(0, CFProtocol.Get_CF_Overflow(r.io, ref p, 1, 1, ref o));
                Assert.Equal(3, o);
                Assert.Equal(0, CFProtocol.ClearCounter_CF(r.io, ref p, 2));
                // "#010" appears twice, once for each FloatFreq_CF call.
                Assert.Equal(new[] { "#013", "#012", "#010", "#010", "$0171", "$0162" }, r.Sent);
            }
            // Worked: channel 3 reads two registers starting at 3 × 2 = 6, and the words 0x1234
            // then 0x0001 join low word first into 0x00011234 = 70196. The frequency words 0x0000
            // and 0x3F80 join the same way into the IEEE float bits 0x3F800000 = 1.0.
            using (Rig r = new Rig(3, "01 03 00 06 00 02 => 01 03 04 12 34 00 01", "01 03 00 00 00 02 => 01 03 04 00 00 3F 80",
                "01 01 00 42 00 01 => 01 01 01 01", "01 05 00 41 FF 00 => 01 05 00 41 FF 00"))
            {
                r.io.module.ID = "7088";
                Assert.Equal(0, CFProtocol.GetCounter_Freq_CF(r.io, ref p, 3, 0, ref v));
                Assert.Equal(70196, v);
                Assert.Equal(0, CFProtocol.FloatFreq_CF(r.io, ref p, 0, ref f));
                Assert.Equal(1.0f, f);
                // Overflow for channel 2 reads coil 0x40 + 2, and the clear for channel 1 writes
                // coil 0x41 with FF00.
                Assert.Equal(0, CFProtocol.Get_CF_Overflow(r.io, ref p, 2, 0, ref o));
                Assert.Equal(1, o);
                Assert.Equal(0, CFProtocol.ClearCounter_CF(r.io, ref p, 1));
                Assert.Equal(new[] { "01 03 00 06 00 02", "01 03 00 00 00 02", "01 01 00 42 00 01", "01 05 00 41 FF 00" }, r.Sent);
            }
        }

        [Fact]
        public void PresetAndMaximum()
        {
            uint v = 0;
            // The preset for channel 0 goes as eight hex digits after "@01P0", 0x1234 →
            // "00001234", and "@01G0" reads it back. The maximum for channel 2 goes after "$0132"
            // as "0000FFFF", and "$0132" alone reads it.
            using (Rig r = new Rig(-1, "@01P000001234 => !01", "@01G0 => !0100001234", "$01320000FFFF => !01", "$0132 => !010000FFFF",
                "$01S4C03 => !0100000010"))
            {
                Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(r.io, ref p, 0, 0x1234));
                Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(r.io, ref p, 0, ref v));
                Assert.Equal(0x1234u, v);
                Assert.Equal(0, CFProtocol.SetMaxCounter_CF(r.io, ref p, 2, 0xFFFF));
                Assert.Equal(0, CFProtocol.GetMaxCounter_CF(r.io, ref p, 2, ref v));
                Assert.Equal(0xFFFFu, v);
                // a slot module reads its maximum with '$', as it sets it
                r.io.module.moduleType = 5; r.io.slotLocate = 4;
                Assert.Equal(0, CFProtocol.GetMaxCounter_CF(r.io, ref p, 0, ref v));
                Assert.Equal(0x10u, v);
                Assert.Equal(new[] { "@01P000001234", "@01G0", "$01320000FFFF", "$0132", "$01S4C03" }, r.Sent);
            }
            // Over Modbus, channel 1's preset takes registers 0x60 + 2 × 1 = 0x62 and 0x63,
            // written with function 10 as 12 34 then 00 01 for 0x11234. Channel 0's maximum
            // 0x20003 goes to 0x40 as 00 03 then 00 02.
            using (Rig r = new Rig(3, "01 10 00 62 00 02 04 12 34 00 01 => 01 10 00 62 00 02", "01 03 00 62 00 02 => 01 03 04 12 34 00 01",
                "01 10 00 40 00 02 04 00 03 00 02 => 01 10 00 40 00 02", "01 03 00 40 00 02 => 01 03 04 00 03 00 02"))
            {
                Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(r.io, ref p, 1, 0x11234));
                Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(r.io, ref p, 1, ref v));
                Assert.Equal(0x11234u, v);
                Assert.Equal(0, CFProtocol.SetMaxCounter_CF(r.io, ref p, 0, 0x20003));
                Assert.Equal(0, CFProtocol.GetMaxCounter_CF(r.io, ref p, 0, ref v));
                Assert.Equal(0x20003u, v);
                Assert.Equal(4, r.Sent.Length);
            }
        }

        [Fact]
        public void AlarmsAndDO()
        {
            uint lim = 0; short st = 0; byte[] bits = new byte[4];
            // Neither hi limit command carries the channel: channel 0's Set and channel 1's Get
            // both use "A". SetAlarmStatus_CF sends two requests, "@01DA0" and "@01EA1", which is
            // why six calls leave seven entries.
            using (Rig r = new Rig(-1, "@01PA00001000 => !01", "@01RA => !0100002000", "@01DA0 => !01", "@01EA1 => !01",
                "@01DI => !01205", "@01CA => !01", "@01DO05 => !01"))
            {
                r.io.module.doCh = 4;
                Assert.Equal(0, CFProtocol.SetAlarmHiLimit_CF(r.io, ref p, 0, 0x1000));
                Assert.Equal(0, CFProtocol.GetAlarmHiLimit_CF(r.io, ref p, 1, ref lim));
                Assert.Equal(0x2000u, lim);
                Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(r.io, ref p, 0, 2));
                // "!01205" gives alarm state 2 and the DO byte 05, spread over doCh 4 bits lowest
                // first as 1, 0, 1, 0.
                Assert.Equal(0, CFProtocol.GetOutputAlarmState_CF(r.io, ref p, 0, ref st, bits));
                Assert.Equal(2, st);
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, bits);
                Assert.Equal(0, CFProtocol.ClearAlarmLatch_CF(r.io, ref p));
                // The DO value goes as two hex digits, 5 → "05".
                Assert.Equal(0, CFProtocol.SetDOOutput_CF(r.io, ref p, 5));
                Assert.Equal(new[] { "@01PA00001000", "@01RA", "@01DA0", "@01EA1", "@01DI", "@01CA", "@01DO05" }, r.Sent);
            }
            // a slot module with no stored alarm mode keeps its live read
            using (Rig r = new Rig(-1, "@01S5DI => !01205"))
            {
                r.io.module.moduleType = 5; r.io.slotLocate = 5; r.io.module.doCh = 4; st = 0;
                Assert.Equal(0, CFProtocol.GetOutputAlarmState_CF(r.io, ref p, 0, ref st, bits));
                Assert.Equal(2, st);
            }
            // over Modbus a failed DO read is returned though the alarm read succeeds
            using (Rig r = new Rig(3, "01 01 00 88 00 02 => 01 01 01 03"))
                Assert.Equal(12, CFProtocol.GetOutputAlarmState_CF(r.io, ref p, 1, ref st, bits));
            using (Rig r = new Rig(3, "01 0F 00 88 00 02 01 03 => 01 0F 00 88 00 02", "01 0F 00 88 00 02 01 01 => 01 0F 00 88 00 02",
                "01 01 00 00 00 02 => 01 01 01 02", "01 01 00 88 00 02 => 01 01 01 03",
                "01 10 00 82 00 02 04 00 02 00 01 => 01 10 00 82 00 02", "01 03 00 82 00 02 => 01 03 04 00 02 00 01",
                "01 05 00 8C FF 00 => 01 05 00 8C FF 00", "01 0F 00 00 00 02 01 05 => 01 0F 00 00 00 02"))
            {
                r.io.module.doCh = 2;
                // the two alarm coils that GetOutputAlarmState_CF reads, in mode 0 and in mode 1 ('M')
                Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(r.io, ref p, 0, 3));
                Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(r.io, ref p, 1, (byte)'M'));
                Assert.Equal(0, CFProtocol.GetOutputAlarmState_CF(r.io, ref p, 1, ref st, bits));
                Assert.Equal(2, st);
                Assert.Equal(new byte[] { 0, 1 }, new[] { bits[0], bits[1] });
                // Channel 1's limit uses registers 0x80 + 2 = 0x82 and 0x83, with 0x10002 split
                // into 00 02 then 00 01.
                Assert.Equal(0, CFProtocol.SetAlarmHiLimit_CF(r.io, ref p, 1, 0x10002));
                Assert.Equal(0, CFProtocol.GetAlarmHiLimit_CF(r.io, ref p, 1, ref lim));
                Assert.Equal(0x10002u, lim);
                // The latch is cleared by writing FF00 to coil 0x8C.
                Assert.Equal(0, CFProtocol.ClearAlarmLatch_CF(r.io, ref p));
                // With doCh 2 only the low byte 05 of 0x105 is written, as one data byte to the
                // coils at 0x00.
                Assert.Equal(0, CFProtocol.SetDOOutput_CF(r.io, ref p, 0x105));
                Assert.Equal(new[] { "01 0F 00 88 00 02 01 03", "01 0F 00 88 00 02 01 01", "01 01 00 00 00 02", "01 01 00 88 00 02",
                    "01 10 00 82 00 02 04 00 02 00 01", "01 03 00 82 00 02", "01 05 00 8C FF 00", "01 0F 00 00 00 02 01 05" }, r.Sent);
            }
        }

        [Fact]
        public void CounterRunControl()
        {
            short v = 0;
            // "$015" followed by channel 0 and value 1 sets the run state, and "!011" reads it
            // back as 1. Stop on overflow goes as two hex digits, "@01SC01".
            using (Rig r = new Rig(-1, "$01501 => !01", "$0150 => !011", "@01SC01 => !01", "@01SC => !0101"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.SetCounterStatus_CF(r.io, ref p, 0, 1));
                Assert.Equal(0, CFProtocol.GetCounterStatus_CF(r.io, ref p, 0, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetStopCntOnOvflow_CF(r.io, ref p, 1));
                v = 0;
                Assert.Equal(0, CFProtocol.GetStopCntOnOvflow_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(new[] { "$01501", "$0150", "@01SC01", "@01SC" }, r.Sent);
            }
            // Channel 1's run state is coil 0x87. The stop-on-overflow value 3 writes two coils at
            // 0x360, one bit per channel for cfCh 2, and reads back 03.
            using (Rig r = new Rig(3, "01 05 00 87 FF 00 => 01 05 00 87 FF 00", "01 01 00 87 00 01 => 01 01 01 01",
                "01 0F 03 60 00 02 01 03 => 01 0F 03 60 00 02", "01 01 03 60 00 02 => 01 01 01 03"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.SetCounterStatus_CF(r.io, ref p, 1, 1));
                Assert.Equal(0, CFProtocol.GetCounterStatus_CF(r.io, ref p, 1, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetStopCntOnOvflow_CF(r.io, ref p, 3));
                Assert.Equal(0, CFProtocol.GetStopCntOnOvflow_CF(r.io, ref p, ref v));
                Assert.Equal(3, v);
                Assert.Equal(4, r.Sent.Length);
            }
        }

        [Fact]
        public void InputFrontEnd()
        {
            short sig = 0; float t = 0; uint w = 0;
            // The signal mode command "$01B1" carries no channel. The trigger level for channel 1
            // is sent in tenths of a volt, 2.5 → "25" after "$011H", and "!0125" reads back as
            // 2.5. The width 1000 goes as five digits, "01000", after "$010L".
            using (Rig r = new Rig(-1, "$01B1 => !01", "$01B => !011", "$011H25 => !01", "$011H => !0125", "$010L01000 => !01", "$010L => !0101000"))
            {
                Assert.Equal(0, CFProtocol.SetInputSignalMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(0, CFProtocol.GetInputSignalMode_CF(r.io, ref p, 0, ref sig));
                Assert.Equal(1, sig);
                Assert.Equal(0, CFProtocol.SetTriggerLevelVolt_CF(r.io, ref p, 1, 2.5f));
                Assert.Equal(0, CFProtocol.GetTriggerLevelVolt_CF(r.io, ref p, 1, ref t));
                Assert.Equal(2.5f, t);
                Assert.Equal(0, CFProtocol.SetMinSignalWidth_CF(r.io, ref p, 0, 1000));
                Assert.Equal(0, CFProtocol.GetMinSignalWidth_CF(r.io, ref p, 0, ref w));
                Assert.Equal(1000u, w);
                // out of range: above 5.0 V gives 20, below 0 gives 19, nothing sent
                Assert.Equal(20, CFProtocol.SetTriggerLevelVolt_CF(r.io, ref p, 0, 5.5f));
                Assert.Equal(19, CFProtocol.SetTriggerLevelVolt_CF(r.io, ref p, 0, -1f));
                Assert.Equal(new[] { "$01B1", "$01B", "$011H25", "$011H", "$010L01000", "$010L" }, r.Sent);
            }
            // Over Modbus, channel 1's trigger level writes 25 = 0x19 to register 0xA3. The read
            // for channel 0 takes register 0xA2, whose 0x0F = 15 gives 1.5. Channel 1's width
            // writes and reads register 0xA1 as 0x03E8.
            using (Rig r = new Rig(3, "01 0F 00 80 00 02 01 03 => 01 0F 00 80 00 02", "01 02 00 80 00 02 => 01 02 01 01",
                "01 06 00 A3 00 19 => 01 06 00 A3 00 19", "01 03 00 A2 00 01 => 01 03 02 00 0F",
                "01 06 00 A1 03 E8 => 01 06 00 A1 03 E8", "01 03 00 A1 00 01 => 01 03 02 03 E8"))
            {
                // The signal mode writes coils 0x80 with data 03, and its Get reads discrete
                // inputs at 0x80 with function 02.
                Assert.Equal(0, CFProtocol.SetInputSignalMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(0, CFProtocol.GetInputSignalMode_CF(r.io, ref p, 0, ref sig));
                Assert.Equal(3, sig);
                Assert.Equal(0, CFProtocol.SetTriggerLevelVolt_CF(r.io, ref p, 1, 2.5f));
                Assert.Equal(0, CFProtocol.GetTriggerLevelVolt_CF(r.io, ref p, 0, ref t));
                Assert.Equal(1.5f, t);
                Assert.Equal(0, CFProtocol.SetMinSignalWidth_CF(r.io, ref p, 1, 1000));
                w = 0;
                Assert.Equal(0, CFProtocol.GetMinSignalWidth_CF(r.io, ref p, 1, ref w));
                Assert.Equal(1000u, w);
                Assert.Equal(6, r.Sent.Length);
            }
        }

        [Fact]
        public void FilteringAndXor()
        {
            short v = 0; int lpf = 0; uint dx = 0, dl = 0; byte[] bx = new byte[2], bl = new byte[2];
            // The LPF for channel 1 becomes "$0101" followed by "40000". "@01DI" answers
            // "!010302", whose first hex pair 03 is the XOR byte and whose second, 02, is the LPF
            // byte.
            using (Rig r = new Rig(-1, "$0141 => !01", "$014 => !011", "$010140000 => !01", "$0101 => !0140000",
                "$01X03 => !01", "$01X => !0103", "@01DI => !010302"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.SetFilterStatus_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetFilterStatus_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetLowPassFilter_CF(r.io, ref p, 1, 40000));
                Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(r.io, ref p, 1, ref lpf));
                Assert.Equal(40000, lpf);
                Assert.Equal(0, CFProtocol.SetXOR_CF(r.io, ref p, 3));
                Assert.Equal(0, CFProtocol.GetXOR_CF(r.io, ref p, ref v));
                Assert.Equal(3, v);
                Assert.Equal(0, CFProtocol.ReadDI_XOR_LPF(r.io, ref p, ref dx, ref dl, bx, bl));
                Assert.Equal(3u, dx);
                Assert.Equal(2u, dl);
                // With cfCh 2, 03 spreads to 1, 1 and 02 to 0, 1, lowest bit first.
                Assert.Equal(new byte[] { 1, 1 }, bx);
                Assert.Equal(new byte[] { 0, 1 }, bl);
                Assert.Equal(new[] { "$0141", "$014", "$010140000", "$0101", "$01X03", "$01X", "@01DI" }, r.Sent);
            }
            // Over Modbus the filter flag is coil 0x8A, and channel 4's LPF is register 0xA3
            // holding 0x9C40 = 40000. XOR writes two coils at 0x3A0, and the combined read takes
            // the coils at 0x20 for XOR and then those at 0x28 for LPF.
            using (Rig r = new Rig(3, "01 05 00 8A FF 00 => 01 05 00 8A FF 00", "01 01 00 8A 00 01 => 01 01 01 01",
                "01 06 00 A3 9C 40 => 01 06 00 A3 9C 40", "01 03 00 A3 00 01 => 01 03 02 9C 40",
                "01 0F 03 A0 00 02 01 03 => 01 0F 03 A0 00 02", "01 01 03 A0 00 02 => 01 01 01 03",
                "01 01 00 20 00 02 => 01 01 01 03", "01 01 00 28 00 02 => 01 01 01 02"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.SetFilterStatus_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetFilterStatus_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetLowPassFilter_CF(r.io, ref p, 4, 40000));
                Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(r.io, ref p, 4, ref lpf));
                Assert.Equal(40000, lpf);
                Assert.Equal(0, CFProtocol.SetXOR_CF(r.io, ref p, 3));
                Assert.Equal(0, CFProtocol.GetXOR_CF(r.io, ref p, ref v));
                Assert.Equal(3, v);
                Assert.Equal(0, CFProtocol.ReadDI_XOR_LPF(r.io, ref p, ref dx, ref dl, bx, bl));
                Assert.Equal(3u, dx);
                Assert.Equal(2u, dl);
                Assert.Equal(new byte[] { 1, 1 }, bx);
                Assert.Equal(new byte[] { 0, 1 }, bl);
                Assert.Equal(8, r.Sent.Length);
            }
            // over Modbus a failed XOR read is returned though the LPF read succeeds
            using (Rig r = new Rig(3, "01 01 00 28 00 02 => 01 01 01 02"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(12, CFProtocol.ReadDI_XOR_LPF(r.io, ref p, ref dx, ref dl, bx, bl));
            }
            // offline, a standalone module and a remote one read the fixed all-zero reply
            CIO off = new CIO { isOffline = true };
            off.module.cfCh = 2;
            Assert.Equal(0, CFProtocol.ReadDI_XOR_LPF(off, ref p, ref dx, ref dl, bx, bl));
            Assert.Equal(0u, dx);
            // The first output is set to 3 beforehand, so the 0 that follows is written by this
            // call.
            off.slotLocate = 5; off.module.remote8K = true; dx = 3;
            Assert.Equal(0, CFProtocol.ReadDI_XOR_LPF(off, ref p, ref dx, ref dl, bx, bl));
            Assert.Equal(0u, dx);
        }

        [Fact]
        public void MeasuringModeAndTiming()
        {
            short v = 0;
            // Module mode uses "~01A" and gate mode "$01A". Frequency mode and timeout use "@01FH"
            // and "@01FT" with two hex digits each, so 10 → "0A".
            using (Rig r = new Rig(-1, "~01A1 => !01", "~01A => !011", "$01A1 => !01", "$01A => !011", "@01FH01 => !01", "@01FH => !0101",
                "@01FT0A => !01", "@01FT => !010A"))
            {
                Assert.Equal(0, CFProtocol.SetModuleMode_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetModuleMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetGateMode_CF(r.io, ref p, 1));
                v = 0;
                Assert.Equal(0, CFProtocol.GetGateMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetFreqMode_CF(r.io, ref p, 1));
                v = 0;
                Assert.Equal(0, CFProtocol.GetFreqMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetFreqTimeout_CF(r.io, ref p, 10));
                Assert.Equal(0, CFProtocol.GetFreqTimeout_CF(r.io, ref p, ref v));
                Assert.Equal(10, v);
                // the gate time has no DCON command
                Assert.Equal(13, CFProtocol.SetFreqGateTime_CF(r.io, ref p, 1));
                Assert.Equal(13, CFProtocol.GetFreqGateTime_CF(r.io, ref p, ref v));
                Assert.Equal(new[] { "~01A1", "~01A", "$01A1", "$01A", "@01FH01", "@01FH", "@01FT0A", "@01FT" }, r.Sent);
            }
            // Over Modbus, module mode is coil 0x8B, gate mode 2 writes two coils at 0x82 as 02,
            // and the gate time is coil 0x8D. Frequency mode 3 writes two coils at 0x340, and the
            // timeout 300 = 0x012C goes to register 0xA0.
            using (Rig r = new Rig(3, "01 05 00 8B FF 00 => 01 05 00 8B FF 00", "01 01 00 8B 00 01 => 01 01 01 01",
                "01 0F 00 82 00 02 01 02 => 01 0F 00 82 00 02", "01 01 00 82 00 02 => 01 01 01 02",
                "01 05 00 8D FF 00 => 01 05 00 8D FF 00", "01 01 00 8D 00 01 => 01 01 01 01",
                "01 0F 03 40 00 02 01 03 => 01 0F 03 40 00 02", "01 01 03 40 00 02 => 01 01 01 03",
                "01 06 00 A0 01 2C => 01 06 00 A0 01 2C", "01 03 00 A0 00 01 => 01 03 02 01 2C"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.SetModuleMode_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetModuleMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetGateMode_CF(r.io, ref p, 2));
                Assert.Equal(0, CFProtocol.GetGateMode_CF(r.io, ref p, ref v));
                Assert.Equal(2, v);
                Assert.Equal(0, CFProtocol.SetFreqGateTime_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetFreqGateTime_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetFreqMode_CF(r.io, ref p, 3));
                Assert.Equal(0, CFProtocol.GetFreqMode_CF(r.io, ref p, ref v));
                Assert.Equal(3, v);
                Assert.Equal(0, CFProtocol.SetFreqTimeout_CF(r.io, ref p, 300));
                Assert.Equal(0, CFProtocol.GetFreqTimeout_CF(r.io, ref p, ref v));
                Assert.Equal(300, v);
                Assert.Equal(10, r.Sent.Length);
            }
        }

        [Fact]
        public void LedDisplay()
        {
            short v = 0;
            // The LED data string is appended as it is, "1234" → "$0191234", while the read
            // "!01AB" decodes as hex 0xAB.
            using (Rig r = new Rig(-1, "$0181 => !01", "$018 => !011", "$0191234 => !01", "$019 => !01AB"))
            {
                Assert.Equal(0, CFProtocol.SetLEDMode_CF(r.io, ref p, 1));
                Assert.Equal(0, CFProtocol.GetLEDMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                Assert.Equal(0, CFProtocol.SetLEDData_CF(r.io, ref p, "1234"));
                Assert.Equal(0, CFProtocol.GetLEDData_CF(r.io, ref p, ref v));
                Assert.Equal(0xAB, v);
                Assert.Equal(new[] { "$0181", "$018", "$0191234", "$019" }, r.Sent);
            }
            // The LED mode is coil 0x8E.
            using (Rig r = new Rig(3, "01 05 00 8E FF 00 => 01 05 00 8E FF 00", "01 01 00 8E 00 01 => 01 01 01 01"))
            {
                // the mode is written (05) to the coil the Get reads (01)
                Assert.Equal(0, CFProtocol.SetLEDMode_CF(r.io, ref p, 1));
                v = 0;
                Assert.Equal(0, CFProtocol.GetLEDMode_CF(r.io, ref p, ref v));
                Assert.Equal(1, v);
                // the LED data has no Modbus form
                Assert.Equal(13, CFProtocol.SetLEDData_CF(r.io, ref p, "1234"));
                Assert.Equal(13, CFProtocol.GetLEDData_CF(r.io, ref p, ref v));
                Assert.Equal(new[] { "01 05 00 8E FF 00", "01 01 00 8E 00 01" }, r.Sent);
            }
        }

        [Fact]
        public void SynchronousSamplingAndEncoders()
        {
            int v = 0; ushort cnt = 0; short z = 0; byte[] mode = new byte[4], st = new byte[4];
            // "$01Z0" answers ">00012345" and "$01Z1" answers "!00012345", with a '!' lead and no
            // address; both give hex 0x12345. GetEncoderMode_CF's "!0153" yields 5 = 0101b as mode
            // bits 1, 0, 1, 0 and 3 = 0011b as status bits 1, 1, 0, 0.
            using (Rig r = new Rig(-1, "$01Z0 => >00012345", "$01Z1 => !00012345", "$01D01 => !01", "$01S0 => !0153",
                "$01S1W => !0100123", "$01S1C2Z => !011"))
            {
                r.io.module.ID = "7088";
                Assert.Equal(0, CFProtocol.GetSynEncoderData_CF(r.io, ref p, 0, ref v));
                Assert.Equal(0x12345, v);
                v = 0;
                Assert.Equal(0, CFProtocol.GetSync_Encode(r.io, ref p, 1, ref v));
                Assert.Equal(0x12345, v);
                Assert.Equal(0, CFProtocol.SetEncoderMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(0, CFProtocol.GetEncoderMode_CF(r.io, ref p, 0, mode, st));
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, mode);
                Assert.Equal(new byte[] { 1, 1, 0, 0 }, st);
                // the sync broadcasts await no reply, from every module; an 87 module reads no channel's sync counter
                CmdDebug b = new CmdDebug("Sync");
                System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                // Both broadcasts go as "#**" and are recorded in Sent, and the stopwatch shows
                // that neither waited out useTimeout.
                Assert.Equal(0, CFProtocol.SetSync(r.io, ref b));
                r.io.module.ID = "87088";
                Assert.Equal(0, CFProtocol.SetSyncData(r.io, ref b));
                Assert.True(sw.ElapsedMilliseconds < r.io.useTimeout);
                // Under the 87088 ID the same channel 1 sync read returns 13.
                Assert.Equal(13, CFProtocol.GetSync_Encode(r.io, ref p, 1, ref v));
                // standalone modules have no write count, slot modules have
                Assert.Equal(13, CFProtocol.GetWriteCnt(r.io, ref p, ref cnt));
                // In slot 1, "$01S1W" reads the write count, "00123" taken as decimal 123, and
                // "$01S1C2Z" reads channel 2's index, "1".
                r.io.module.moduleType = 5; r.io.slotLocate = 1; r.io.delayTime = 0;
                Assert.Equal(0, CFProtocol.GetWriteCnt(r.io, ref p, ref cnt));
                Assert.Equal(123, cnt);
                Assert.Equal(0, CFProtocol.Get93ZIndex(r.io, ref p, 2, ref z));
                Assert.Equal(1, z);
                Assert.Equal(new[] { "$01Z0", "$01Z1", "$01D01", "$01S0", "#**", "#**", "$01S1W", "$01S1C2Z" }, r.Sent);
            }
            // Over Modbus, channel 1's sync data reads two registers starting at 2 × 1 = 2; low
            // word 0x2345 first gives 0x12345. The encoder mode and sync read have no Modbus form,
            // so Sent stays at one entry.
            using (Rig r = new Rig(3, "01 03 00 02 00 02 => 01 03 04 23 45 00 01"))
            {
                Assert.Equal(0, CFProtocol.GetSynEncoderData_CF(r.io, ref p, 1, ref v));
                Assert.Equal(0x12345, v);
                Assert.Equal(13, CFProtocol.SetEncoderMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(13, CFProtocol.GetSync_Encode(r.io, ref p, 0, ref v));
                Assert.Equal(new[] { "01 03 00 02 00 02" }, r.Sent);
            }
        }

        [Fact]
        public void Maintenance()
        {
            int v = 0;
            // The battery setting goes as two hex digits, 2 → "@01BB02", and "!0102" reads back as
            // 2.
            using (Rig r = new Rig(-1, "@01BB02 => !01", "@01BB => !0102", "$01S3XR => !01"))
            {
                Assert.Equal(0, CFProtocol.EnableBatteryBackup_CF(r.io, ref p, 2));
                Assert.Equal(0, CFProtocol.GetBatteryBackup_CF(r.io, ref p, ref v));
                Assert.Equal(2, v);
                // only a slot module takes the reset to defaults
                Assert.Equal(13, CFProtocol.RecoverDefault_CF(r.io, ref p));
                r.io.module.moduleType = 5; r.io.slotLocate = 3;
                // In slot 3 the reset is "$01S3XR".
                Assert.Equal(0, CFProtocol.RecoverDefault_CF(r.io, ref p));
                Assert.Equal(new[] { "@01BB02", "@01BB", "$01S3XR" }, r.Sent);
            }
            // Over Modbus the battery setting writes two coils at 0x300 as 02 and reads them back.
            using (Rig r = new Rig(3, "01 0F 03 00 00 02 01 02 => 01 0F 03 00 00 02", "01 01 03 00 00 02 => 01 01 01 02"))
            {
                r.io.module.cfCh = 2;
                Assert.Equal(0, CFProtocol.EnableBatteryBackup_CF(r.io, ref p, 2));
                v = 0;
                Assert.Equal(0, CFProtocol.GetBatteryBackup_CF(r.io, ref p, ref v));
                Assert.Equal(2, v);
                Assert.Equal(13, CFProtocol.RecoverDefault_CF(r.io, ref p));
                Assert.Equal(new[] { "01 0F 03 00 00 02 01 02", "01 01 03 00 00 02" }, r.Sent);
            }
        }

        [Fact]
        public void OfflineConfiguration()
        {
            // slotLocate 7 is the slot the stored entries are keyed under, as the GetCmd(7, ...)
            // lookup shows.
            CIO io = new CIO { isOffline = true, slotLocate = 7 };
            io.module.cfCh = 2; io.module.doCh = 4;
            uint u = 0; short s = 0; float f = 0; int i = 0; byte[] bits = new byte[4];
            Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(io, ref p, 1, 0x1234));
            // Even offline the DCON command is built into cmd, and the stored entry is its body
            // "P100001234" between "40" and "21F".
            Assert.Equal("@01P100001234", p.cmd);
            int keep = 0;
            Assert.Equal("40P10000123421F", OffLineIO.GetCmd(7, "CH1_PRESET_COUNTER", ref keep));
            Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(io, ref p, 1, ref u)); Assert.Equal(0x1234u, u);
            Assert.Equal(0, CFProtocol.SetMaxCounter_CF(io, ref p, 1, 0xABCD));
            Assert.Equal(0, CFProtocol.GetMaxCounter_CF(io, ref p, 1, ref u)); Assert.Equal(0xABCDu, u);
            Assert.Equal(0, CFProtocol.SetAlarmHiLimit_CF(io, ref p, 0, 0x100));
            Assert.Equal(0, CFProtocol.GetAlarmHiLimit_CF(io, ref p, 0, ref u)); Assert.Equal(0x100u, u);
            Assert.Equal(0, CFProtocol.SetModuleMode_CF(io, ref p, 1));
            Assert.Equal(0, CFProtocol.GetModuleMode_CF(io, ref p, ref s)); Assert.Equal(1, s);
            Assert.Equal(0, CFProtocol.SetDOOutput_CF(io, ref p, 5));
            // The stored DO value 5 reads back as bits 1, 0, 1, 0 over doCh 4.
            Assert.Equal(0, CFProtocol.GetOutputAlarmState_CF(io, ref p, 0, ref s, bits)); Assert.Equal(new byte[] { 1, 0, 1, 0 }, bits);
            Assert.Equal(0, CFProtocol.SetCounterStatus_CF(io, ref p, 0, 1));
            s = 0; Assert.Equal(0, CFProtocol.GetCounterStatus_CF(io, ref p, 0, ref s)); Assert.Equal(1, s);
            Assert.Equal(0, CFProtocol.SetInputSignalMode_CF(io, ref p, 0, 2));
            Assert.Equal(0, CFProtocol.GetInputSignalMode_CF(io, ref p, 0, ref s)); Assert.Equal(2, s);
            Assert.Equal(0, CFProtocol.SetTriggerLevelVolt_CF(io, ref p, 0, 1.5f));
            Assert.Equal(0, CFProtocol.GetTriggerLevelVolt_CF(io, ref p, 0, ref f)); Assert.Equal(1.5f, f);
            Assert.Equal(0, CFProtocol.SetMinSignalWidth_CF(io, ref p, 1, 500));
            Assert.Equal(0, CFProtocol.GetMinSignalWidth_CF(io, ref p, 1, ref u)); Assert.Equal(500u, u);
            Assert.Equal(0, CFProtocol.SetGateMode_CF(io, ref p, 1));
            s = 0; Assert.Equal(0, CFProtocol.GetGateMode_CF(io, ref p, ref s)); Assert.Equal(1, s);
            Assert.Equal(0, CFProtocol.SetFilterStatus_CF(io, ref p, 0xA));   // one hex digit, read back as hex
            s = 0; Assert.Equal(0, CFProtocol.GetFilterStatus_CF(io, ref p, ref s)); Assert.Equal(0xA, s);
            Assert.Equal(0, CFProtocol.SetFreqMode_CF(io, ref p, 1));
            s = 0; Assert.Equal(0, CFProtocol.GetFreqMode_CF(io, ref p, ref s)); Assert.Equal(1, s);
            Assert.Equal(0, CFProtocol.SetFreqTimeout_CF(io, ref p, 10));
            Assert.Equal(0, CFProtocol.GetFreqTimeout_CF(io, ref p, ref s)); Assert.Equal(10, s);
            Assert.Equal(0, CFProtocol.SetXOR_CF(io, ref p, 3));
            Assert.Equal(0, CFProtocol.GetXOR_CF(io, ref p, ref s)); Assert.Equal(3, s);
            Assert.Equal(0, CFProtocol.SetStopCntOnOvflow_CF(io, ref p, 1));
            s = 0; Assert.Equal(0, CFProtocol.GetStopCntOnOvflow_CF(io, ref p, ref s)); Assert.Equal(1, s);
            Assert.Equal(0, CFProtocol.SetLowPassFilter_CF(io, ref p, 2, 40000));
            // Channel 2's LPF comes back as the full five-digit 40000.
            Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(io, ref p, 2, ref i)); Assert.Equal(40000, i);
            Assert.Equal(0, CFProtocol.EnableBatteryBackup_CF(io, ref p, 2));
            i = 0; Assert.Equal(0, CFProtocol.GetBatteryBackup_CF(io, ref p, ref i)); Assert.Equal(2, i);
        }

        [Fact]
        public void SlotModuleSetsSendAndStore()
        {
            uint u = 0; short s = 0; int i = 0; int keep = 0;
            // offline, a slot module's Set stores the standalone body under its slot and the Get returns it
            CIO off = new CIO { isOffline = true, slotLocate = 2 };
            off.module.moduleType = 5;
            Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(off, ref p, 0, 0x1234));
            // Offline, the slot module stores the standalone body "P000001234", not a slot
            // command, under slot 2.
            Assert.Equal("40P00000123421F", OffLineIO.GetCmd(2, "CH0_PRESET_COUNTER", ref keep));
            Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(off, ref p, 0, ref u)); Assert.Equal(0x1234u, u);
            Assert.Equal(0, CFProtocol.SetAlarmHiLimit_CF(off, ref p, 0, 0x100));
            Assert.Equal(0, CFProtocol.GetAlarmHiLimit_CF(off, ref p, 0, ref u)); Assert.Equal(0x100u, u);
            Assert.Equal(0, CFProtocol.SetInputSignalMode_CF(off, ref p, 0, 3));
            Assert.Equal(0, CFProtocol.GetInputSignalMode_CF(off, ref p, 0, ref s)); Assert.Equal(3, s);
            Assert.Equal(0, CFProtocol.SetFreqTimeout_CF(off, ref p, 10));
            Assert.Equal(0, CFProtocol.GetFreqTimeout_CF(off, ref p, ref s)); Assert.Equal(10, s);
            Assert.Equal(0, CFProtocol.SetLowPassFilter_CF(off, ref p, 3, 40000));
            Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(off, ref p, 3, ref i)); Assert.Equal(40000, i);
            // Mode 2 for channel 0 is stored as "EA1" under the CH1 key, and 'M' for channel 1 as
            // "EAM" under the CH0 key.
            Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(off, ref p, 0, 2));
            Assert.Equal("40EA121F", OffLineIO.GetCmd(2, "CH1_CF_ALARM_STATUS", ref keep));
            Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(off, ref p, 1, (byte)'M'));
            Assert.Equal("40EAM21F", OffLineIO.GetCmd(2, "CH0_CF_ALARM_STATUS", ref keep));
            // online, the slot command is sent and the Get returns the module's value
            using (Rig r = new Rig(-1, "@01S2C0P00005678 => !01", "@01S2C0G => !0100005678", "@01S2PA00000200 => !01", "@01S2RP => !0100000200",
                "$01S2BB1 => !01", "$01S2BB => !011", "@01S2FT0B => !01", "@01S2FT => !010B", "$01S2C3010000 => !01", "$01S2C30 => !0110000",
                "@01S2EAL => !01", "@01S2FH01 => !01", "@01S2FH => !0101"))
            {
                // Worked slot commands: channel 0's preset becomes "@01S2C0P00005678" and its read
                // "@01S2C0G"; channel 3's LPF becomes "$01S2C3010000"; the timeout 11 goes as
                // "0B".
                r.io.module.moduleType = 5; r.io.slotLocate = 2;
                Assert.Equal(0, CFProtocol.SetPresetCounterValue_CF(r.io, ref p, 0, 0x5678));
                Assert.Equal(0, CFProtocol.GetPresetCounterValue_CF(r.io, ref p, 0, ref u)); Assert.Equal(0x5678u, u);
                Assert.Equal(0, CFProtocol.SetAlarmHiLimit_CF(r.io, ref p, 0, 0x200));
                Assert.Equal(0, CFProtocol.GetAlarmHiLimit_CF(r.io, ref p, 0, ref u)); Assert.Equal(0x200u, u);
                Assert.Equal(0, CFProtocol.SetInputSignalMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(0, CFProtocol.GetInputSignalMode_CF(r.io, ref p, 0, ref s)); Assert.Equal(1, s);
                Assert.Equal(0, CFProtocol.SetFreqTimeout_CF(r.io, ref p, 11));
                Assert.Equal(0, CFProtocol.GetFreqTimeout_CF(r.io, ref p, ref s)); Assert.Equal(11, s);
                Assert.Equal(0, CFProtocol.SetLowPassFilter_CF(r.io, ref p, 3, 10000));
                Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(r.io, ref p, 3, ref i)); Assert.Equal(10000, i);
                // In a slot, alarm status 'L' for channel 1 takes the single request "@01S2EAL".
                Assert.Equal(0, CFProtocol.SetAlarmStatus_CF(r.io, ref p, 1, (byte)'L'));
                Assert.Equal(0, CFProtocol.SetFreqMode_CF(r.io, ref p, 1));
                s = 0; Assert.Equal(0, CFProtocol.GetFreqMode_CF(r.io, ref p, ref s)); Assert.Equal(1, s);
                // the LED, encoder-mode, sync and battery methods build no slot command: 13, nothing sent
                short led = 0; byte[] b4 = new byte[4];
                // These ten calls add nothing, so Sent still holds only the thirteen requests from
                // the thirteen calls before them.
                Assert.Equal(13, CFProtocol.GetSync_Encode(r.io, ref p, 0, ref i)); Assert.Equal(13, CFProtocol.SetSyncData(r.io, ref p));
                Assert.Equal(13, CFProtocol.EnableBatteryBackup_CF(r.io, ref p, 1)); Assert.Equal(13, CFProtocol.GetBatteryBackup_CF(r.io, ref p, ref i));
                Assert.Equal(13, CFProtocol.SetLEDMode_CF(r.io, ref p, 1)); Assert.Equal(13, CFProtocol.SetLEDData_CF(r.io, ref p, "1"));
                Assert.Equal(13, CFProtocol.GetLEDData_CF(r.io, ref p, ref led)); Assert.Equal(13, CFProtocol.SetEncoderMode_CF(r.io, ref p, 0, 1));
                Assert.Equal(13, CFProtocol.SetSync(r.io, ref p)); Assert.Equal(13, CFProtocol.GetEncoderMode_CF(r.io, ref p, 0, b4, b4));
                Assert.Equal(new[] { "@01S2C0P00005678", "@01S2C0G", "@01S2PA00000200", "@01S2RP", "$01S2BB1", "$01S2BB",
                    "@01S2FT0B", "@01S2FT", "$01S2C3010000", "$01S2C30", "@01S2EAL", "@01S2FH01", "@01S2FH" }, r.Sent);
            }
        }

        [Fact]
        public void SlotLiveReadRefreshesTheOfflineEntry()
        {
            int lpf = 0; uint w = 0;
            // slotLocate 8 without moduleType 5 still sends the standalone forms "$0102" and
            // "$010L".
            using (Rig r = new Rig(-1, "$0102 => !0140000", "$010L => !0101000"))
            {
                r.io.slotLocate = 8;
                Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(r.io, ref p, 2, ref lpf));
                Assert.Equal(0, CFProtocol.GetMinSignalWidth_CF(r.io, ref p, 0, ref w));
                Assert.Equal(new[] { "$0102", "$010L" }, r.Sent);
                int keep = 0;
                // Each live read stores its body with the value it read, "02" plus "40000" and
                // "0L" plus "01000", between "24" and "21F" under the setting's name for slot 8.
                Assert.Equal("240240000" + "21F", OffLineIO.GetCmd(8, "CH2_LOWPASS_FILTERTIME", ref keep));
                Assert.Equal("240L01000" + "21F", OffLineIO.GetCmd(8, "LOW_LEVEL_MIN_WIDTH", ref keep));
                // Once offline, the Gets return 40000 and 1000 from those entries, and Sent stays
                // at two.
                r.io.isOffline = true;
                lpf = 0; w = 0;
                Assert.Equal(0, CFProtocol.GetLowPassFilter_CF(r.io, ref p, 2, ref lpf));
                Assert.Equal(40000, lpf);
                Assert.Equal(0, CFProtocol.GetMinSignalWidth_CF(r.io, ref p, 0, ref w));
                Assert.Equal(1000u, w);
                Assert.Equal(2, r.Sent.Length);
            }
        }

        [Fact]
        public void Errors()
        {
            int v = 0; uint u = 0; short s = 0;
            // a reply whose lead character is wrong (or the stand-in's "?AA") gives 12
            using (Rig r = new Rig(-1))
            {
                // Without scripted pairs, every read and write here gets the same rejected reply
                // and returns 12.
                Assert.Equal(12, CFProtocol.GetCounter_Freq_CF(r.io, ref p, 0, 0, ref v));
                Assert.Equal(12, CFProtocol.GetPresetCounterValue_CF(r.io, ref p, 0, ref u));
                Assert.Equal(12, CFProtocol.SetMaxCounter_CF(r.io, ref p, 0, 1));
                Assert.Equal(12, CFProtocol.GetXOR_CF(r.io, ref p, ref s));
            }
            // a Modbus exception reply gives 12 (CIO_NotSupport)
            using (Rig r = new Rig(3))
                Assert.Equal(12, CFProtocol.GetAlarmHiLimit_CF(r.io, ref p, 0, ref u));
            // a protocol the method does not serve gives 13, nothing sent
            CIO other = new CIO { useProtocol = 2 };
            Assert.Equal(13, CFProtocol.SetPresetCounterValue_CF(other, ref p, 0, 1));
            Assert.Equal(13, CFProtocol.SetModuleMode_CF(other, ref p, 1));
            Assert.Equal(13, CFProtocol.GetFreqMode_CF(other, ref p, ref s));
            // a missing offline entry gives 15
            CIO off = new CIO { isOffline = true, slotLocate = 12 };
            // Slot 12 and channel 6 have no stored entries, so each offline Get returns 15.
            Assert.Equal(15, CFProtocol.GetPresetCounterValue_CF(off, ref p, 6, ref u));
            Assert.Equal(15, CFProtocol.GetModuleMode_CF(off, ref p, ref s));
            Assert.Equal(15, CFProtocol.GetLowPassFilter_CF(off, ref p, 6, ref v));
        }
    }
}
