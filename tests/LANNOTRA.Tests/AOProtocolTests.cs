/*
 * Drives each AOProtocol call through a CIO that is either attached to a Rig or set offline. The
 * Rig answers scripted "request => reply" pairs and records every request in Sent. An offline CIO
 * sends nothing and keeps its settings in OffLineIO. The module fields set before each call (ID,
 * aoCh, aiCh, moduleType, slotLocate) pick the command form: ID 7016 with aiCh set takes the
 * excitation commands, and moduleType 5 with a slotLocate puts "S" and the slot after the address.
 * Results come back as codes: 0 on success, 12 for a reply with the wrong lead or a Modbus
 * exception, 13 for a request the protocol does not serve, 4 for a short reply and 15 for a
 * missing offline entry.
 */
using System;
using System.Collections.Generic;
using LANNOTRA;
using Xunit;

namespace LANNOTRA.Tests
{
    public class AOProtocolTests
    {
        // 1. Output value over DCON, 4-channel 7024C, in EU, %FSR and hex
        [Theory]
        [InlineData(0, 5.5f, "#012+05.500", "!01+05.500")]
        [InlineData(1, 50f, "#012+050.00", "!01+050.00")]
        [InlineData(2, 0f, "#0121234", "!011234")]
        public void OutputValue_DCON(short fmt, float value, string write, string reply)
        {
            // Worked commands for channel 2: fmt 0 turns 5.5 into "+05.500", fmt 1 turns 50 into
            // "+050.00", and fmt 2 turns the hex argument 0x1234 into "1234", each after "#012".
            // Read_AO sends "$0182" and Read_LastAO sends "$0162", and both get the same scripted
            // reply, so both decodes must agree.
            using (Rig r = new Rig(-1, write + " => >", "$0182 => " + reply, "$0162 => " + reply))
            {
                r.io.module.ID = "7024C";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                float f = 0, f2 = 0;
                int l = 0, l2 = 0;
                // The float argument is used for fmt 0 and 1 and the last argument only for fmt 2,
                // so the fmt 2 row passes a float of 0 and expects both float outputs to stay 0.
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 2, fmt, value, 0x1234));
                Assert.Equal(0, AOProtocol.Read_AO(r.io, ref p, 2, fmt, ref f, ref l));
                Assert.Equal(0, AOProtocol.Read_LastAO(r.io, ref p, 2, fmt, ref f2, ref l2));
                Assert.Equal(new[] { write, "$0182", "$0162" }, r.Sent);
                Assert.Equal(value, f);
                Assert.Equal(value, f2);
                // Only a hex read fills the int output; for EU and %FSR it keeps its starting 0.
                Assert.Equal(fmt == 2 ? 0x1234 : 0, l);
                Assert.Equal(fmt == 2 ? 0x1234 : 0, l2);
                // rec holds the text of the last reply, the one to Read_LastAO.
                Assert.Equal(reply, p.rec);
            }
        }

        // 1. Output value over DCON, single-channel LC221 (the last value is read with "$AA60"),
        // and the 7016 excitation
        [Fact]
        public void OutputValue_SingleChannel_DCON()
        {
            // LC221 has one channel, yet its commands still carry channel digit 0: "#010-01.500"
            // writes -1.5, "$0180" reads the current value and "$0160" the last one. The 7016
            // commands "$017+02.500" and "$016" carry no channel digit.
            using (Rig r = new Rig(-1, "#010-01.500 => >", "$0180 => !01-01.500", "$0160 => !01+02.000", "$017+02.500 => !01", "$016 => !01+02.500"))
            {
                r.io.module.ID = "LC221";
                r.io.module.aoCh = 1;
                CmdDebug p = new CmdDebug("AO");
                float f = 0, last = 0;
                int l = 0;
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 0, 0, -1.5f, 0));
                Assert.Equal(0, AOProtocol.Read_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(0, AOProtocol.Read_LastAO(r.io, ref p, 0, 0, ref last, ref l));
                Assert.Equal(-1.5f, f);
                // The last-value reply differs from the current one, so 2 shows that Read_LastAO
                // decodes its own reply instead of reusing Read_AO's.
                Assert.Equal(2f, last);
                // With ID 7016 and aiCh 4, the same Write_AO and Read_AO calls switch to the
                // excitation commands.
                r.io.module.ID = "7016";
                r.io.module.aiCh = 4;
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 0, 0, 2.5f, 0));
                Assert.Equal(0, AOProtocol.Read_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(2.5f, f);
                Assert.Equal(new[] { "#010-01.500", "$0180", "$0160", "$017+02.500", "$016" }, r.Sent);
            }
        }

        // 1. Output value over Modbus: EU and hex (high and low byte), the 7016 excitation in thousandths
        [Fact]
        public void OutputValue_Modbus()
        {
            // Function 06 writes one register, so "01 06 00 02 03 E8" puts 0x03E8 = 1000 into
            // register 2, which is channel 2. Read_AO reads register 0x40 + channel = 0x42 with
            // function 03, Read_LastAO reads register 2, and the 7016 excitation writes register
            // 0x20.
            using (Rig r = new Rig(3, "01 06 00 02 03 E8 => 01 06 00 02 03 E8", "01 06 00 02 C1 C1 => 01 06 00 02 C1 C1",
                "01 03 00 42 00 01 => 01 03 02 C1 C1", "01 03 00 02 00 01 => 01 03 02 03 E8", "01 06 00 20 09 C4 => 01 06 00 20 09 C4"))
            {
                r.io.module.ID = "7024";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                float f = 0;
                int l = 0;
                // In EU the float 1000 is sent as the integer word 0x03E8.
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 2, 0, 1000f, 0));
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 2, 1, 1000f, 0));      // %FSR sends fValue, as Read_AO fills it
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 2, 2, 0, 0xC1C1));
                // The raw word 0xC1C1 from the reply goes straight into the int output.
                Assert.Equal(0, AOProtocol.Read_AO(r.io, ref p, 2, 2, ref f, ref l));
                Assert.Equal(0xC1C1, l);
                // Register 2 answers 03 E8, so the float is 1000, and rec keeps the whole reply
                // frame.
                Assert.Equal(0, AOProtocol.Read_LastAO(r.io, ref p, 2, 0, ref f, ref l));
                Assert.Equal(1000f, f);
                Assert.Equal("01 03 02 03 E8", p.rec);
                r.io.module.ID = "7016";
                // The value is sent in thousandths, 2.5 × 1000 = 2500 = 0x09C4, to register 0x20
                // whatever the channel argument is.
                Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 0, 0, 2.5f, 0));
                Assert.Equal(new[] { "01 06 00 02 03 E8", "01 06 00 02 03 E8", "01 06 00 02 C1 C1", "01 03 00 42 00 01", "01 03 00 02 00 01", "01 06 00 20 09 C4" }, r.Sent);
            }
        }

        // 2. Wiring status, standalone and in a slot
        [Fact]
        public void WiringStatus_DCON()
        {
            // Worked replies: "!0105" carries 5 = 0101b, spread over the four aoCh bits lowest
            // first as 1, 0, 1, 0; the slot reply "!010A" carries 10.
            using (Rig r = new Rig(-1, "$01B => !0105", "$01S2B => !010A"))
            {
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                uint ch = 0;
                short status = 0;
                byte[] bits = new byte[4], bits2 = new byte[4];
                // Both calls send the same "$01B" and decode the same reply, one into a uint and
                // one into a short.
                Assert.Equal(0, AOProtocol.GetChWiringStatus(r.io, ref p, ref ch, bits));
                Assert.Equal(0, AOProtocol.Read_AOLineStatus(r.io, ref p, ref status, bits2));
                Assert.Equal(5u, ch);
                Assert.Equal((short)5, status);
                Assert.Equal(new byte[] { 1, 0, 1, 0 }, bits);
                Assert.Equal(bits, bits2);
                // moduleType 5 with slotLocate 2 turns "$01B" into "$01S2B".
                r.io.module.moduleType = 5;
                r.io.slotLocate = 2;
                Assert.Equal(0, AOProtocol.GetChWiringStatus(r.io, ref p, ref ch, bits));
                Assert.Equal(10u, ch);
                Assert.Equal(new[] { "$01B", "$01B", "$01S2B" }, r.Sent);
            }
        }

        // 3. Power-on value over DCON
        [Fact]
        public void PowerOn_DCON()
        {
            // The power-on commands carry only the channel digit: the 5f passed to SetPowerOn_AO
            // never appears in "$0141", and GetPowerOn_AO decodes 5 from the "+05.000" that
            // "$0171" returns.
            using (Rig r = new Rig(-1, "$0141 => !01", "$0171 => !01+05.000"))
            {
                r.io.module.ID = "7024";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                float f = 0;
                int l = 0;
                Assert.Equal(0, AOProtocol.SetPowerOn_AO(r.io, ref p, 0, 1, 0, 5f));
                Assert.Equal(0, AOProtocol.GetPowerOn_AO(r.io, ref p, 0, 1, ref f, ref l));
                Assert.Equal(5f, f);
                Assert.Equal(new[] { "$0141", "$0171" }, r.Sent);
            }
        }

        // 3 and 4. Power-on and safe value over Modbus: the last output (the 7016 excitation,
        // already in thousandths, read whatever fmt is) is written to 0xC0 + channel (power-on)
        // or 0x60 + channel (safe value), in %FSR and in hex, and read back
        [Theory]
        [InlineData(false, "7024", 1, 2, "01 03 00 02 00 01", "03 E8", "00 C2")]
        [InlineData(false, "7024", 2, 2, "01 03 00 02 00 01", "C1 C1", "00 C2")]
        [InlineData(false, "7016", 0, 0, "01 03 00 20 00 01", "09 C4", "00 C0")]
        [InlineData(true, "7024", 1, 1, "01 03 00 01 00 01", "03 E8", "00 61")]
        [InlineData(true, "7024", 2, 1, "01 03 00 01 00 01", "C1 C1", "00 61")]
        [InlineData(true, "7016", 2, 0, "01 03 00 20 00 01", "09 C4", "00 60")]
        public void PowerOnAndSafeValue_Modbus(bool safe, string id, short fmt, short ch, string readLast, string value, string reg)
        {
            // Worked row (safe, 7024, fmt 2, channel 1): the last output is read from register 1
            // and answers C1 C1. "01 06 00 61 C1 C1" then writes it to register 0x60 + 1, and "01
            // 03 00 61 00 01" reads it back. Power-on for channel 2 uses register 0xC0 + 2 = 0xC2.
            string write = "01 06 " + reg + " " + value, read = "01 03 " + reg + " 00 01";
            using (Rig r = new Rig(3, readLast + " => 01 03 02 " + value, write + " => " + write, read + " => 01 03 02 " + value))
            {
                r.io.module.ID = id;
                r.io.module.aoCh = 4;
                r.io.module.aiCh = (short)(id == "7016" ? 4 : 0);
                CmdDebug p = new CmdDebug("AO");
                float f = 0;
                int l = 0;
                // Both value arguments are 0, because the word written is the one just read from
                // the last output.
                Assert.Equal(0, safe ? AOProtocol.SetSafeValue_AO(r.io, ref p, fmt, ch, 0, 0) : AOProtocol.SetPowerOn_AO(r.io, ref p, fmt, ch, 0, 0));
                Assert.Equal(0, safe ? AOProtocol.GetSafeValue_AO(r.io, ref p, fmt, ch, ref f, ref l) : AOProtocol.GetPowerOn_AO(r.io, ref p, fmt, ch, ref f, ref l));
                Assert.Equal(new[] { readLast, write, read }, r.Sent);
                // The written word's hex is the expected result: "03 E8" gives 1000, checked
                // against the float for fmt 0 and 1, and "C1 C1" gives 49601, checked against the
                // int for fmt 2. The 7016 power-on row expects the float to be 2500, the
                // thousandths left unscaled.
                Assert.Equal(Convert.ToInt32(value.Replace(" ", ""), 16), fmt == 2 ? l : (int)f);
            }
        }

        // 4. Safe value over DCON
        [Fact]
        public void SafeValue_DCON()
        {
            // "~0151" sets channel 1's safe value and carries no value; "~0141" reads it back in
            // EU and "~0144" reads channel 4.
            using (Rig r = new Rig(-1, "~0151 => !01", "~0141 => !01+05.000", "~0144 => !011234"))
            {
                r.io.module.ID = "7024";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                float f = 0;
                int l = 0;
                Assert.Equal(0, AOProtocol.SetSafeValue_AO(r.io, ref p, 0, 1, 0, 5f));
                Assert.Equal(0, AOProtocol.GetSafeValue_AO(r.io, ref p, 0, 1, ref f, ref l));
                // This fmt 2 read decodes "1234" as hex into the int output and leaves the float
                // at the 5 from the call before.
                Assert.Equal(0, AOProtocol.GetSafeValue_AO(r.io, ref p, 2, 4, ref f, ref l));
                Assert.Equal(5f, f);
                Assert.Equal(0x1234, l);
                Assert.Equal(new[] { "~0151", "~0141", "~0144" }, r.Sent);
            }
        }

        // 5. Type code and slew rate over DCON (one- and two-digit type codes)
        [Fact]
        public void TypeSlew_DCON()
        {
            // Worked commands: "$0191" followed by type 7 and slew 3 gives "$019173"; a type of
            // 0x30 takes two hex digits, "$0191303"; the reply "!0173" splits into type 7 and slew
            // 3.
            using (Rig r = new Rig(-1, "$019173 => !01", "$0191303 => !01", "$0191 => !0173"))
            {
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                byte tt = 0, slw = 0;
                Assert.Equal(0, AOProtocol.SetAOTypeSlew(r.io, ref p, 1, 7, 3));
                Assert.Equal(0, AOProtocol.SetAOTypeSlew(r.io, ref p, 1, 0x30, 3));
                Assert.Equal(0, AOProtocol.GetAOTypeSlew(r.io, ref p, 1, ref tt, ref slw));
                Assert.Equal(7, tt);
                Assert.Equal(3, slw);
                Assert.Equal(new[] { "$019173", "$0191303", "$0191" }, r.Sent);
                r.io.module.moduleType = 5;                     // a slot module: stored, read back from the store
                r.io.slotLocate = 2;
                r.io.isOffline = true;
                tt = slw = 0;
                // The values 6 and 2 differ from the online 7 and 3, so the asserts below show
                // they come back from the store and not from earlier replies.
                Assert.Equal(0, AOProtocol.SetAOTypeSlew(r.io, ref p, 1, 6, 2));
                Assert.Equal(0, AOProtocol.GetAOTypeSlew(r.io, ref p, 1, ref tt, ref slw));
                Assert.Equal(6, tt);
                Assert.Equal(2, slw);
            }
        }

        // 5. Type code and slew rate over Modbus: registers (LC221) and function 0x46
        [Theory]
        [InlineData("LC221", 0, "01 06 01 A0 00 07", "01 06 01 20 00 03", "01 03 01 20 00 01", "01 03 02 00 03", "01 03 01 A0 00 01", "01 03 02 00 07")]
        [InlineData("7024", 1, "01 06 01 A1 00 07", "01 46 34 03", "01 03 01 A1 00 01", "01 03 02 00 07", "01 46 33", "01 46 33 03")]
        public void TypeSlew_Modbus(string id, short ch, string setType, string setSlew, string get1, string rec1, string get2, string rec2)
        {
            // LC221 keeps its type in register 0x1A0 + channel and its slew in 0x120 + channel,
            // and reads the slew first. 7024 channel 1 writes its type to 0x1A1 and its slew as
            // "01 46 34 03", then reads the type from 0x1A1 first and the slew with "01 46 33",
            // whose reply ends in 03.
            using (Rig r = new Rig(3, setType + " => " + setType, setSlew + " => " + setSlew, get1 + " => " + rec1, get2 + " => " + rec2))
            {
                r.io.module.ID = id;
                r.io.module.aoCh = (short)(id == "LC221" ? 1 : 4);
                CmdDebug p = new CmdDebug("AO");
                byte tt = 0, slw = 0;
                Assert.Equal(0, AOProtocol.SetAOTypeSlew(r.io, ref p, ch, 7, 3));
                Assert.Equal(0, AOProtocol.GetAOTypeSlew(r.io, ref p, ch, ref tt, ref slw));
                Assert.Equal(7, tt);
                Assert.Equal(3, slw);
                Assert.Equal(new[] { setType, setSlew, get1, get2 }, r.Sent);
            }
        }

        // 6. Offline: each setting kind stored in OffLineIO and read back
        [Fact]
        public void Offline_RoundTrips()
        {
            // With isOffline and no Rig, each Set stores an entry and the matching Get reads it
            // back.
            CIO io = new CIO { isOffline = true };
            io.module.aoCh = 4;
            CmdDebug p = new CmdDebug("AO");
            float f = 0;
            int l = 0;
            byte tt = 0, slw = 0;
            io.module.ID = "87024C";                           // power-on, 16-bit hex
            Assert.Equal(0, AOProtocol.SetPowerOn_AO(io, ref p, 2, 3, 0x1234, 0));
            Assert.Equal(0, AOProtocol.GetPowerOn_AO(io, ref p, 2, 3, ref f, ref l));
            Assert.Equal(0x1234, l);
            l = 0;
            // Offline, Read_LastAO on channel 3 returns the 0x1234 just stored as channel 3's
            // power-on value; the int is cleared first, so the match comes from this call.
            Assert.Equal(0, AOProtocol.Read_LastAO(io, ref p, 3, 2, ref f, ref l));
            Assert.Equal(0x1234, l);
            io.module.ID = "87028C";                           // power-on, 12-bit hex (three digits)
            // 0xABC fills only three hex digits, the width this ID uses.
            Assert.Equal(0, AOProtocol.SetPowerOn_AO(io, ref p, 2, 1, 0xABC, 0));
            Assert.Equal(0, AOProtocol.GetPowerOn_AO(io, ref p, 2, 1, ref f, ref l));
            Assert.Equal(0xABC, l);
            io.module.ID = "7024";                             // safe value, EU
            Assert.Equal(0, AOProtocol.SetSafeValue_AO(io, ref p, 0, 3, 0, 5.5f));
            Assert.Equal(0, AOProtocol.GetSafeValue_AO(io, ref p, 0, 3, ref f, ref l));
            Assert.Equal(5.5f, f);
            Assert.Equal(0, AOProtocol.SetPowerOn_AO(io, ref p, 1, 2, 0, -50f));   // negative %FSR: "-050.00", not "+-050.00"
            Assert.Equal(0, AOProtocol.GetPowerOn_AO(io, ref p, 1, 2, ref f, ref l));
            Assert.Equal(-50f, f);
            Assert.Equal(0, AOProtocol.SetSafeValue_AO(io, ref p, 1, 2, 0, -25f));
            Assert.Equal(0, AOProtocol.GetSafeValue_AO(io, ref p, 1, 2, ref f, ref l));
            Assert.Equal(-25f, f);
            // The type and slew stored for channel 3 come back as 7 and 3.
            Assert.Equal(0, AOProtocol.SetAOTypeSlew(io, ref p, 3, 7, 3));
            Assert.Equal(0, AOProtocol.GetAOTypeSlew(io, ref p, 3, ref tt, ref slw));
            Assert.Equal(7, tt);
            Assert.Equal(3, slw);
            io.module.ID = "7016";                             // excitation
            io.module.aiCh = 4;
            Assert.Equal(0, AOProtocol.Write_AO(io, ref p, 0, 0, 2.5f, 0));
            Assert.Equal(0, AOProtocol.Read_AO(io, ref p, 0, 0, ref f, ref l));
            Assert.Equal(2.5f, f);
            // The offline read still leaves a DCON-form reply in rec, "!01+02.500" for 2.5.
            Assert.Equal("!01+02.500", p.rec);
            io.module.ID = "7021A";                            // single channel, negative %FSR
            io.module.aoCh = 1;
            // Channel 0 with aoCh 1 round-trips the negative %FSR value -10.
            Assert.Equal(0, AOProtocol.SetSafeValue_AO(io, ref p, 1, 0, 0, -10f));
            Assert.Equal(0, AOProtocol.GetSafeValue_AO(io, ref p, 1, 0, ref f, ref l));
            Assert.Equal(-10f, f);
        }

        // Errors: a reply with the wrong lead character gives 12 (the stand-in answers "?01")
        [Fact]
        public void WrongLeadChar_Is12()
        {
            using (Rig r = new Rig(-1))
            {
                r.io.module.ID = "7024";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                float f = 0;
                int l = 0;
                uint ch = 0;
                short status = 0;
                byte tt = 0, slw = 0;
                // Each call sends one request, gets the unscripted reply and returns 12 before any
                // second request, which is why eleven calls leave eleven entries in Sent.
                Assert.Equal(12, AOProtocol.Write_AO(r.io, ref p, 0, 0, 1f, 0));
                Assert.Equal(12, AOProtocol.Read_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(12, AOProtocol.Read_LastAO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(12, AOProtocol.GetChWiringStatus(r.io, ref p, ref ch, new byte[4]));
                Assert.Equal(12, AOProtocol.Read_AOLineStatus(r.io, ref p, ref status, new byte[4]));
                Assert.Equal(12, AOProtocol.SetPowerOn_AO(r.io, ref p, 0, 0, 0, 1f));
                Assert.Equal(12, AOProtocol.GetPowerOn_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(12, AOProtocol.SetSafeValue_AO(r.io, ref p, 0, 0, 0, 1f));
                Assert.Equal(12, AOProtocol.GetSafeValue_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(12, AOProtocol.SetAOTypeSlew(r.io, ref p, 0, 7, 3));
                Assert.Equal(12, AOProtocol.GetAOTypeSlew(r.io, ref p, 0, ref tt, ref slw));
                // rec keeps the text of the rejected reply.
                Assert.Equal("?01", p.rec);
                Assert.Equal(11, r.Sent.Length);
            }
        }

        // Errors over Modbus: line and wiring status are not served (13, nothing sent), a
        // failed 0x46 slew read gives 13, an exception reply gives 12
        [Fact]
        public void ModbusErrors()
        {
            using (Rig r = new Rig(3))
            {
                r.io.module.ID = "7024";
                r.io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                short status = 0;
                uint ch = 7;
                float f = 0;
                int l = 0;
                byte tt = 0, slw = 0;
                // Neither status call sends anything, so Sent is still empty when checked.
                Assert.Equal(13, AOProtocol.Read_AOLineStatus(r.io, ref p, ref status, new byte[4]));
                Assert.Equal(13, AOProtocol.GetChWiringStatus(r.io, ref p, ref ch, new byte[4]));
                Assert.Empty(r.Sent);
                // GetAOTypeSlew on channel 0 sends both the type read at register 0x1A0 and the
                // 0x46 slew read, though neither is scripted. So a failed type read does not end
                // the call, and the result is 13.
                Assert.Equal(13, AOProtocol.GetAOTypeSlew(r.io, ref p, 0, ref tt, ref slw));
                // Read_AO in EU reads register 0x40 + channel, here 0x40, and the unscripted
                // exception reply gives 12.
                Assert.Equal(12, AOProtocol.Read_AO(r.io, ref p, 0, 0, ref f, ref l));
                Assert.Equal(new[] { "01 03 01 A0 00 01", "01 46 33", "01 03 00 40 00 01" }, r.Sent);
            }
        }

        // Errors: no offline entry gives 15; a reply too short gives 4; a '!' reply to an output
        // with the host watchdog flagged raises the notice
        [Fact]
        public void OfflineMissing_ShortReply_Watchdog()
        {
            CIO io = new CIO { isOffline = true };
            io.module.ID = "7024";
            io.module.aoCh = 4;
            CmdDebug p = new CmdDebug("AO");
            float f = 0;
            int l = 0;
            byte tt = 0, slw = 0;
            // Channel 7 has no stored entry of any of these kinds, so each Get returns 15.
            Assert.Equal(15, AOProtocol.Read_AO(io, ref p, 7, 0, ref f, ref l));
            Assert.Equal(15, AOProtocol.Read_LastAO(io, ref p, 7, 0, ref f, ref l));
            Assert.Equal(15, AOProtocol.GetPowerOn_AO(io, ref p, 0, 7, ref f, ref l));
            Assert.Equal(15, AOProtocol.GetSafeValue_AO(io, ref p, 0, 7, ref f, ref l));
            Assert.Equal(15, AOProtocol.GetAOTypeSlew(io, ref p, 7, ref tt, ref slw));
            // "!01+5" is shorter than the reply Read_AO needs, giving 4; "$017+01.000" answered by
            // "!01" succeeds.
            using (Rig r = new Rig(-1, "$016 => !01+5", "$017+01.000 => !01"))
            {
                r.io.module.ID = "7016";
                r.io.module.aiCh = 4;
                r.io.module.aoCh = 4;
                r.io.wdtTimeout = true;
                List<string> events = new List<string>();
                // The handler records only the level and the title, which is why the expected
                // entry reads "1 Host WDT Timeout".
                Action<int, string, string> h = (level, title, msg) => events.Add(level + " " + title);
                // ConfigEventRaised is static, so the handler is removed in finally to keep it
                // from hearing events raised by other tests.
                EventCenter.ConfigEventRaised += h;
                try
                {
                    Assert.Equal(4, AOProtocol.Read_AO(r.io, ref p, 0, 0, ref f, ref l));
                    Assert.Equal(0, AOProtocol.Write_AO(r.io, ref p, 0, 0, 1f, 0));
                }
                finally { EventCenter.ConfigEventRaised -= h; }
                // There is exactly one event: the successful Write_AO raised it and the failed
                // Read_AO raised none.
                Assert.Equal(new[] { "1 Host WDT Timeout" }, events);
            }
        }
    }
}
