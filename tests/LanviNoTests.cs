/*
 * Tests the LanviNo decoder and encoder. Razbor turns raw terminal bytes into a Terminal_Paket,
 * and TranZcoding, TranzCodingCounter and ConvertToV3_1 build bytes that Razbor then reads back.
 * The small helpers assemble packets byte by byte, and the builder methods use them, ending with
 * Xor over the bytes before the last one wherever a checksum is needed. OnePacketPerProtocol feeds
 * a single theory with one packet per protocol, and most other tests patch single bytes of the
 * shared Fort1x packet. The last test runs two Python scripts, a listener and a terminal, over
 * loopback sockets and checks the events LanviNo raises.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LanviNo;
using Xunit;

public class LanviNoTests
{
    public LanviNoTests()
    {
        // The decoders build "dd.MM.yy" dates and culture decimal separators: the server runs ru-RU.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
    }

    /// <summary>
    /// Spaces are stripped first, so grouped strings such as "DA 01 02" read as one run of digits,
    /// and each pair of hex digits becomes one byte: "1D 03" gives {0x1D, 0x03}. An odd digit count
    /// drops the last digit because Length / 2 rounds down, and a pair that is not hex makes
    /// Convert.ToByte throw.
    /// </summary>
    static byte[] Hex(string s)
    {
        s = s.Replace(" ", "");
        byte[] b = new byte[s.Length / 2];
        for (int i = 0; i < b.Length; i++) b[i] = Convert.ToByte(s.Substring(2 * i, 2), 16);
        return b;
    }

    /// <summary>
    /// Code page 28591 (ISO-8859-1) turns each character below 256 into the byte of the same value,
    /// so text packets reach Razbor byte for byte.
    /// </summary>
    static byte[] Ascii(string s) { return Encoding.GetEncoding(28591).GetBytes(s); }

    /// <summary>
    /// Gives the XOR of d[0] to d[count - 1]; the builders store it at d[count], for example Bm
    /// passes 46 and writes byte 46. A count of 0 gives 0.
    /// </summary>
    static byte Xor(byte[] d, int count)
    {
        byte x = 0;
        for (int i = 0; i < count; i++) x ^= d[i];
        return x;
    }

    /// <summary>
    /// Writes the low n bytes of v, least significant first: PutLE(d, 1, 0x1234, 2) sets d[1] =
    /// 0x34 and d[2] = 0x12. Any bytes of v above n are dropped.
    /// </summary>
    static void PutLE(byte[] d, int at, long v, int n) { for (int i = 0; i < n; i++) d[at + i] = (byte)(v >> (8 * i)); }
    /// <summary>
    /// Writes the same bytes as PutLE but most significant first; Fm4 uses it for a six-byte
    /// millisecond time.
    /// </summary>
    static void PutBE(byte[] d, int at, long v, int n) { for (int i = 0; i < n; i++) d[at + i] = (byte)(v >> (8 * (n - 1 - i))); }
    /// <summary>
    /// BitConverter.GetBytes uses the machine's byte order, so the float lands little-endian only
    /// on a little-endian machine.
    /// </summary>
    static void PutFloat(byte[] d, int at, float v) { Array.Copy(BitConverter.GetBytes(v), 0, d, at, 4); }
    /// <summary>
    /// Counts whole seconds from the Unix epoch, and the cast drops any fraction. Subtraction
    /// ignores DateTime.Kind, so a UTC time gives UTC seconds.
    /// </summary>
    static long Unix(DateTime t) { return (long)(t - new DateTime(1970, 1, 1)).TotalSeconds; }

    /// <summary>
    /// Shared base packet: tests patch single bytes of it (15, 21, 30) or, for the Fort2x case,
    /// append bytes to it before handing it to Razbor.
    /// </summary>
    const string Fort1x = "1D 0355689010158431 01 00 55453000 00 37301234 281108 095511 0123 0900 000150 08 07 20 1F 00 05 1234 0000 0000 0000 00 01 0410 1250 00";
    const string Imei = "355689010158431";
    /// <summary>
    /// Kind is Unspecified, which matches the times Razbor returns for these packets, because
    /// Assert.Equal on DateTime compares ticks only.
    /// </summary>
    static readonly DateTime T2008 = new DateTime(2008, 11, 28, 9, 55, 11);

    // ---- packet builders for the binary protocols ----
    // latitude as ddmm, then longitude as dddmm with half a minute more
    static byte[] Bm(bool checksumOk, int lat = 5545, int lon = 3730)
    {
        // Unset bytes stay zero. Byte 46 holds the checksum, so the packet is 47 bytes long.
        byte[] d = new byte[47];
        d[0] = 0xAA;
        PutLE(d, 1, Unix(T2008), 4); PutLE(d, 5, Unix(T2008), 4);
        // With the default lat 5545, the expected latitude is 55 + 45/60 = 55.75. With 4307 it is
        // 43 + 7/60 = 43.116667.
        PutLE(d, 9, 0, 3); PutLE(d, 12, lat, 2);             // 55°45'
        // The 500000 adds half a minute: 3730 gives 37 + 30.5/60 = 37.508333, and 13153 gives 131
        // + 53.5/60 = 131.891667.
        PutLE(d, 14, 500000, 3); PutLE(d, 17, lon, 2);       // 037°30.5'
        d[19] = 10; d[21] = 90; d[22] = (byte)'E'; d[23] = (byte)'N'; d[24] = 3;
        d[33] = 0x05; d[38] = 1; d[39] = 4; d[40] = 31; d[43] = 150;
        d[46] = Xor(d, 46);
        // Flipping all eight bits guarantees that the stored byte differs from the computed XOR.
        if (!checksumOk) d[46] ^= 0xFF;
        return d;
    }

    static byte[] Nuc(bool variant2B, bool checksumOk)
    {
        byte[] d = new byte[66];
        PutLE(d, 0, 12345, 2);
        // Byte 4 picks the variant: 1 is expected to decode as t2B and 0 as NUC51 in
        // OnePacketPerProtocol.
        d[2] = 0x42; d[3] = 0x01; d[4] = (byte)(variant2B ? 1 : 0);
        // The time of day goes in as seconds since midnight, 9*3600 + 55*60 + 11 = 35711, and the
        // date as a six-digit decimal, so both together give T2008.
        PutLE(d, 32, 9 * 3600 + 55 * 60 + 11, 4); PutLE(d, 36, 281108, 4);
        // Coordinates go in as plain degrees, so the expected values 55.755 and 37.617 are the
        // written floats themselves.
        PutFloat(d, 40, 55.755f); PutFloat(d, 44, 37.617f); PutFloat(d, 48, 150f);
        PutFloat(d, 52, 60f); PutFloat(d, 56, 90f); PutFloat(d, 60, 1.2f); d[64] = 9;
        // Checksum over bytes 0..64, stored in the last byte.
        d[65] = Xor(d, 65);
        if (!checksumOk) d[65] ^= 0xFF;
        return d;
    }

    static byte[] Hiton()
    {
        byte[] d = Hex("40 01 04 3039 01 10 87 281108 095511 37 45 5000 25 30 1234 0123 0900 41 F8 0000 9001");
        // Array.Resize keeps the parsed bytes and pads with zero bytes up to 47.
        Array.Resize(ref d, 47);
        return d;
    }

    static byte[] MorionAt()
    {
        // 1D, IMEI digits after "35204" (BCD), action, lat, lon, date, time, speed, direction, altitude, satellites, state, GSM
        byte[] d = Hex("1D 6890101584 01 00 55 453000 00 37 301234 281108 095511 0123 0900 000150 08 07 20 1F");
        // Padded with zero bytes to 47, as in Hiton.
        Array.Resize(ref d, 47);
        return d;
    }

    /// <summary>
    /// The time comes from the caller, so the case can pass a current time; OnePacketPerProtocol
    /// passes one cut to the minute so that whole seconds read back equal.
    /// </summary>
    static byte[] Granit(DateTime utc)
    {
        byte[] d = new byte[34];
        d[0] = 0x2B; d[1] = 0x49; d[2] = 0x4E; d[3] = 0x46; d[4] = 0x4F; d[5] = 0x7E;
        PutLE(d, 8, 4321, 2); PutLE(d, 10, Unix(utc), 4);
        d[14] = 0x80; d[15] = 0x91; d[16] = 37; d[17] = 55;
        PutLE(d, 18, 30123, 2); PutLE(d, 20, 45500, 2);
        d[22] = 10; d[23] = 90; d[31] = 15; d[33] = 2;
        return d;
    }

    static byte[] Locarus()
    {
        byte[] d = new byte[25];
        // The three-byte id 42 is what the case expects to see as IMEI "AB000042".
        d[0] = 0xCC; PutLE(d, 1, 42, 3); d[4] = 0x12;
        PutLE(d, 7, 0x106F8000, 4);                       // latitude 55.75 (and the high bits of longitude)
        PutLE(d, 11, (60 << 20) | 0xB0000, 4);            // longitude 37.5, speed 60
        PutLE(d, 15, (3600L << 12) | (100 << 2) | 3, 4);  // week 100 of 1999, 3600 s, valid, GPRS
        return d;
    }

    static byte[] Fm4(DateTime utc)
    {
        byte[] d = Hex("08 0000 000000000000 00 166BF1C8 213BA8F0 0096 005A 09 003C 00 02 01 01 01 01 42 2EE0 00 00");
        // Overwrites the zero time field with milliseconds since the epoch, written big-endian
        // over six bytes from offset 3. Stale_FM4_record_is_rejected passes a time 400 days back.
        PutBE(d, 3, Unix(utc) * 1000, 6);
        return d;
    }

    static byte[] Gh12()
    {
        // No time is patched in, so the packet carries the template's time field as written.
        byte[] d = Hex("07 0000 00 000000 00 166BF1C8 213BA8F0 0096 005A 09 003C 00 00 00 00 00 00");
        return d;
    }

    public static IEnumerable<object[]> OnePacketPerProtocol()
    {
        // Seconds and finer parts are dropped, so a time packed as whole seconds reads back equal
        // to this value.
        DateTime now = new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, DateTime.UtcNow.Hour, DateTime.UtcNow.Minute, 0);
        // name, packet, protocol, IMEI, latitude, longitude, time (null: not checked), Razbor result
        yield return new object[] { "Hiton", Hiton(), Protocol_Type.Hiton, "12345", 55.758333, 37.502057, T2008, true };
        yield return new object[] { "V3", Hex("DA0102004D5D03556890101584311F11A6281108095911410552041062125071012F14410055453000003730123400000000047E23C8E73F0214DF4F09125000224000C112345F051103011171"),
            Protocol_Type.Fort_2x, Imei, 55.755, 37.502057, T2008.AddMinutes(4), true };
        // A latitude of 0.0 tells the theory to skip the coordinate checks.
        yield return new object[] { "V3_1", Hex("DA020B00155D03556890101584311F050E2809A565"), Protocol_Type.Fort_V3_1, Imei, 0.0, 0.0, new DateTime(2024, 1, 15, 10, 30, 0), true };
        yield return new object[] { "Fort1x", Hex(Fort1x), Protocol_Type.Fort_1x, Imei, 55.755, 37.502057, T2008, true };
        yield return new object[] { "MorionAT", MorionAt(), Protocol_Type.Morion_AT, "352046890101584", 55.755, 37.502057, T2008, true };
        // Appending a block to the Fort1x bytes changes the expected protocol from Fort_1x to
        // Fort_2x, while position and time stay the same.
        yield return new object[] { "Fort2x", Hex(Fort1x + " 00 1E 07 02 000000011170"), Protocol_Type.Fort_2x, Imei, 55.755, 37.502057, T2008, true };
        yield return new object[] { "TR102", Ascii("$" + Imei + ",1,3,281108,095511,E03730.1234,N5545.5000,150.5,10.0,90.0,7*37!"), Protocol_Type.TR102, Imei, 55.758333, 37.502057, T2008, true };
        yield return new object[] { "TR151", Ascii("$" + Imei + ",1,3,281108,095511,E03730.1234,N5545.5000,150.5,10.0,90.0,7,1.2!"), Protocol_Type.TR151, Imei, 55.758333, 37.502057, T2008, true };
        yield return new object[] { "TR203", Ascii("GSr," + Imei + ",00,5,0,0,3,281108,095511,E03730.1234,N5545.5000,150,10.0,90,7,1.2,410*3A!"), Protocol_Type.TR203, Imei, 55.758333, 37.502057, T2008, true };
        // A null time leaves Tp.Time unchecked for this row.
        yield return new object[] { "TK102", Ascii("imei:" + Imei + ",tracker,0809231929,13554900601,F,112909.397,A,5545.5000,N,03730.1234,E,0.11,;"), Protocol_Type.TK102, Imei, 55.758333, 37.502057, null, true };
        yield return new object[] { "TK102v2", Ascii("0809231929,+13554900601,GPRMC,095511.000,A,5545.5000,N,03730.1234,E,10.0,90.0,281108,,,A*7F,F,,imei:" + Imei + ",105"), Protocol_Type.TK102, Imei, 55.758333, 37.502057, T2008, true };
        // BM carries no identity here, so the expected IMEI is empty.
        yield return new object[] { "BM", Bm(true), Protocol_Type.BM, "", 55.75, 37.508333, T2008, true };
        yield return new object[] { "2B", Nuc(true, true), Protocol_Type.t2B, "12345", 55.755, 37.617, T2008, true };
        yield return new object[] { "NUC51", Nuc(false, true), Protocol_Type.NUC51, "12345", 55.755, 37.617, T2008, true };
        yield return new object[] { "Granit", Granit(now), Protocol_Type.Granit, "4321", 55.758333, 37.502050, now, true };
        // Locarus counts a 10-bit week from 1999: week 100 is 1.12.2000.
        yield return new object[] { "Locarus", Locarus(), Protocol_Type.Locarus, "AB000042", 55.75, 37.5, new DateTime(2000, 12, 1, 1, 0, 0), true };
        yield return new object[] { "FM4", Fm4(now), Protocol_Type.FM4, "", 55.7558, 37.6173, now, true };
        // GH12 counts 28 bits of seconds from 2007, which cannot reach today: the code rejects it as stale.
        yield return new object[] { "GH12", Gh12(), Protocol_Type.GH12, "", 0.0, 0.0, null, false };
        yield return new object[] { "ITx8", Ascii("1012345678,20081128095511,37.617300,55.755800,60,90,150,9,0,5,1,12.34,0.00"), Protocol_Type.ITx8, "1012345678", 55.7558, 37.6173, T2008, true };
        yield return new object[] { "AVL", Ascii("$$AB" + Imei + "|01$GPRMC,095511.000,A,5545.5000,N,03730.1234,E,10.0,90.0,281108,,*1C|1.5|1.2|0.9|000000000000|20081128095511|04101250|12340000|1A2B3C4D|0155|12345|AB\r\n"),
            Protocol_Type.AVL, Imei, 55.758333, 37.502057, T2008, true };
    }

    // Each recognised signature reaches its decoder and gives the position, id and time.
    [Theory]
    [MemberData(nameof(OnePacketPerProtocol))]
    public void Razbor_decodes_one_packet_per_protocol(string name, byte[] packet, Protocol_Type protocol, string imei,
        double lat, double lon, DateTime? time, bool ok)
    {
        var lv = new LanviNo.LanviNo();
        Terminal_Paket tp;
        // Compares the expected result with Razbor's return value and uses the case name as the
        // message, so a failing row names its protocol.
        Assert.True(ok == lv.Razbor(packet, out tp), name);
        Assert.Equal(protocol, tp.ProtocolType);
        Assert.Equal(imei, tp.TerminalInfo.IMEI);
        // Rows that carry no position use 0.0 as a marker, so a real position at latitude 0 would
        // not be checked.
        if (lat != 0)
        {
            Assert.Equal(lat, tp.GPSData.Latitude, 4);
            Assert.Equal(lon, tp.GPSData.Longitude, 4);
        }
        if (time.HasValue) Assert.Equal(time.Value, tp.Time);
    }

    // A packet goes to the storage form (V3) and back.
    [Fact]
    public void TranZcoding_round_trip_through_V3()
    {
        var lv = new LanviNo.LanviNo();
        var tp = new Terminal_Paket();
        tp.ProtocolType = Protocol_Type.Fort_2x;
        tp.PakType = PaketType.PT_current;
        tp.Time = new DateTime(2024, 1, 15, 10, 30, 0);
        tp.TimeSource = Time_Source.TS_Terminal;
        tp.TerminalInfo.ActionNumber = 3;
        tp.TerminalInfo.ExtPower = 12.5;
        tp.GPSData = new GPS_Data { Latitude = 55.755, Longitude = 37.617, Speed = 12.3, State = GPSstate.GPS_valid };
        tp.IOData = new IO_Data();
        tp.IOData.setDigitInputValue(1, true);
        tp.IOData.setAnalogInputValue(2, 3.3);
        tp.ExtendedData = new Extended_Data();
        // 70000 is above 65535, so the counter must survive in a field wider than two bytes.
        tp.ExtendedData.setCounter(1, 70000);

        byte[] v3;
        Assert.True(lv.TranZcoding(tp, out v3));
        // The output starts with the same two bytes as the V3 row of OnePacketPerProtocol, which
        // Razbor reads as Fort_2x.
        Assert.Equal(new byte[] { 0xDA, 0x01 }, v3.Take(2).ToArray());
        Terminal_Paket back;
        Assert.True(lv.Razbor(v3, out back));
        Assert.Equal(Protocol_Type.Fort_2x, back.ProtocolType);
        Assert.Equal(tp.Time, back.Time);
        Assert.Equal(3, back.TerminalInfo.ActionNumber);
        Assert.Equal(12.5, back.TerminalInfo.ExtPower, 2);
        Assert.Equal(55.755, back.GPSData.Latitude, 4);
        Assert.Equal(37.617, back.GPSData.Longitude, 4);
        Assert.Equal(12.3, back.GPSData.Speed, 1);
        Assert.True(back.IOData.getDigitInputValue(1));
        Assert.Equal(3.3, back.IOData.getAnalogInputValue(2), 2);
        Assert.Equal(70000, back.ExtendedData.getCounter(1));

        // the raw form: a Fort 1.x packet rewritten in place keeps its fix
        byte[] raw = Hex(Fort1x);
        // The ref overload replaces the array contents, and Razbor then reads the rewritten bytes.
        Assert.True(lv.TranZcoding(ref raw));
        Assert.True(lv.Razbor(raw, out back));
        Assert.Equal(T2008, back.Time);
        Assert.Equal(55.755, back.GPSData.Latitude, 4);
    }

    // Rule: a V3 Extended block goes on after an old 20-byte CAN entry at the end that entry declares.
    [Fact]
    public void V3_old_CAN_entry_keeps_the_entries_after_it()
    {
        // The three counters follow the old CAN entry; if the reader stopped at that entry,
        // counters 1 to 3 would be lost.
        byte[] d = Hex("DA 01 02 0027 5A 5F 1F" + " 21 14 3C 10 000000012345 32 1200 000000000000000000" + " 11 01 07 12 01 09 13 01 05");
        Terminal_Paket tp;
        Assert.True(new LanviNo.LanviNo().Razbor(d, out tp));
        Assert.Equal(7, tp.ExtendedData.getCounter(1));
        Assert.Equal(9, tp.ExtendedData.getCounter(2));
        Assert.Equal(5, tp.ExtendedData.getCounter(3));
    }

    // Rule: a V3.1 frame's valid fix carries its coordinates, so the fix and the sections after it read back.
    [Fact]
    public void V3_1_frame_round_trips_a_valid_fix()
    {
        var lv = new LanviNo.LanviNo();
        var tp = new Terminal_Paket { ProtocolType = Protocol_Type.Fort_V3_1, PakType = PaketType.PT_current };
        // A negative longitude checks that the sign survives ConvertToV3_1 and Razbor.
        tp.GPSData = new GPS_Data { Latitude = 55.755, Longitude = -37.617, Speed = 12, State = GPSstate.GPS_valid };
        tp.GSMData = new GSM_Data { State = GSMstate.GSM_GPRS };
        byte[] v31;
        Assert.True(lv.ConvertToV3_1(tp, out v31));
        Terminal_Paket back;
        Assert.True(lv.Razbor(v31, out back));
        Assert.Equal(55.755, back.GPSData.Latitude, 4);
        Assert.Equal(-37.617, back.GPSData.Longitude, 4);
        Assert.Equal(12, back.GPSData.Speed);
        Assert.Equal(GSMstate.GSM_GPRS, back.GSMData.State);
    }

    // Rule: an XOR checksum that does not match rejects the packet (BM: bytes 0..45, NUC-51: 0..64).
    [Theory]
    [InlineData("BM")]
    [InlineData("NUC51")]
    public void Checksum_mismatch_rejects_the_packet(string which)
    {
        var lv = new LanviNo.LanviNo();
        Terminal_Paket tp;
        Assert.False(lv.Razbor(which == "BM" ? Bm(false) : Nuc(false, false), out tp));
        // Even a rejected packet comes back as a non-null Terminal_Paket, but with no GPS data.
        Assert.NotNull(tp);
        Assert.Null(tp.GPSData);
    }

    // Rule: BM carries latitude as ddmm first and longitude as dddmm second, so a longitude past 99° keeps its axis.
    [Fact]
    public void BM_longitude_east_of_99_degrees_stays_longitude()
    {
        Terminal_Paket tp;
        // Longitude 131° has three degree digits; the expected values are worked out at the Bm
        // coordinate lines.
        Assert.True(new LanviNo.LanviNo().Razbor(Bm(true, 4307, 13153), out tp));
        Assert.Equal(43.116667, tp.GPSData.Latitude, 4);
        Assert.Equal(131.891667, tp.GPSData.Longitude, 4);
    }

    // Rule: BCD fields: the high nibble of the longitude and altitude bytes is their sign.
    [Fact]
    public void Bcd_sign_nibble_makes_longitude_and_altitude_negative()
    {
        byte[] d = Hex(Fort1x);
        d[15] = 0x10;   // longitude hundreds nibble 0, sign nibble 1
        d[30] = 0x10;   // altitude sign
        Terminal_Paket tp;
        Assert.True(new LanviNo.LanviNo().Razbor(d, out tp));
        Assert.Equal(-37.502057, tp.GPSData.Longitude, 4);
        Assert.Equal(-150, tp.GPSData.Altitude);
    }

    // Rule: V3.1 float coordinates are signed ddmm.mmmm: south and west give negative degrees.
    [Fact]
    public void V3_1_float_coordinates_keep_their_sign()
    {
        // DA 02, protocol 0B, length 23, type 5A (no identity), one GPS block 2F of 15 bytes:
        // tag 0x42 (float coordinates), latitude, longitude, speed, direction, altitude.
        byte[] d = new byte[23];
        d[0] = 0xDA; d[1] = 0x02; d[2] = 0x0B; d[4] = 23; d[5] = 0x5A; d[6] = 0x2F; d[7] = 15; d[8] = 0x42;
        // -5545 reads as -(55 + 45/60) = -55.75, and -3730 as -(37 + 30/60) = -37.5.
        PutFloat(d, 9, -5545.0f);   // 55°45' S
        PutFloat(d, 13, -3730.0f);  // 37°30' W
        Terminal_Paket tp;
        Assert.True(new LanviNo.LanviNo().Razbor(d, out tp));
        Assert.Equal(-55.75, tp.GPSData.Latitude, 4);
        Assert.Equal(-37.5, tp.GPSData.Longitude, 4);
    }

    // Rule: a terminal time that is no date falls back to server time and fails the packet.
    [Fact]
    public void Unreadable_time_falls_back_to_server_time()
    {
        byte[] d = Hex(Fort1x);
        d[21] = 0x13;   // month 13
        Terminal_Paket tp;
        // The window of one second on each side allows for the time spent inside Razbor.
        DateTime before = DateTime.UtcNow.AddSeconds(-1);
        Assert.False(new LanviNo.LanviNo().Razbor(d, out tp));
        Assert.Equal(Time_Source.TS_server, tp.TimeSource);
        Assert.InRange(tp.Time, before, DateTime.UtcNow.AddSeconds(1));
    }

    // Rule: FM4 rejects a record more than 360 days away from now.
    [Fact]
    public void Stale_FM4_record_is_rejected()
    {
        Terminal_Paket tp;
        // 400 days is beyond the 360-day limit named above.
        Assert.False(new LanviNo.LanviNo().Razbor(Fm4(DateTime.UtcNow.AddDays(-400)), out tp));
    }

    // Error paths: a short packet raises ErrorEvent and returns an empty packet; unknown text is refused quietly.
    [Fact]
    public void Short_packet_raises_ErrorEvent_and_unknown_data_is_refused()
    {
        var lv = new LanviNo.LanviNo();
        var errors = new List<Exception>();
        lv.ErrorEvent += e => errors.Add(e);
        Terminal_Paket tp;
        // Three bytes are too few for any decoder. The exception reaches ErrorEvent instead of the
        // caller, and Razbor returns false.
        Assert.False(lv.Razbor(new byte[] { 0, 1, 4 }, out tp));
        Assert.NotNull(tp);
        Assert.Single(errors);
        Assert.IsType<IndexOutOfRangeException>(errors[0]);

        Assert.False(lv.Razbor(Ascii("hello, this is no packet"), out tp));
        Assert.NotNull(tp);
        // Still a single error: unrecognised text raises no new ErrorEvent.
        Assert.Single(errors);
    }

    // Rule: a Fort 0x1E counter holds 48 bits; TranzCodingCounter writes them and Razbor reads them back.
    [Fact]
    public void Counter_block_keeps_48_bits()
    {
        var lv = new LanviNo.LanviNo();
        byte[] d = Hex(Fort1x);
        // 2^33 + 70000 = 8590004592, above 32 bits but within 48.
        long value = (1L << 33) + 70000;
        Assert.True(lv.TranzCodingCounter(ref d, 1, value));
        Terminal_Paket tp;
        Assert.True(lv.Razbor(d, out tp));
        // Adding the counter block turns the Fort1x packet into one that Razbor reads as Fort_2x.
        Assert.Equal(Protocol_Type.Fort_2x, tp.ProtocolType);
        Assert.Equal(value, tp.ExtendedData.getCounter(1));
    }

    // ---- terminal stand-in -> MultiListener stand-in -> LanviNo, and a command back ----
    static string RepoRoot()
    {
        // Walks up from the test binary folder until one contains stubs/MultiListener. TrimEnd is
        // needed because GetDirectoryName of a path ending in a separator returns the same folder.
        // Past the root GetDirectoryName returns null, so the loop ends and Assert.NotNull fails
        // the test.
        string d = AppDomain.CurrentDomain.BaseDirectory;
        while (d != null && !Directory.Exists(Path.Combine(d, "stubs", "MultiListener")))
            d = Path.GetDirectoryName(d.TrimEnd(Path.DirectorySeparatorChar));
        Assert.NotNull(d);
        return d;
    }

    /// <summary>
    /// Binding port 0 lets the OS pick a free port, whose number is read and then released for a
    /// Python script to bind.
    /// </summary>
    static int FreePort(bool udp)
    {
        if (udp)
        {
            using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        }
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint)t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    static Process Python(string script, string args, BlockingCollection<string> lines)
    {
        // "-u" makes Python write its output unbuffered, so each line reaches the collection as it
        // is printed.
        var psi = new ProcessStartInfo("python3", "-u \"" + script + "\" " + args)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true
        };
        var p = new Process { StartInfo = psi };
        p.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
        // stderr goes into the same collection with a prefix, so a script's error shows up in
        // WaitLine's failure message.
        p.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add("stderr: " + e.Data); };
        p.Start();
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        return p;
    }

    /// <summary>
    /// Takes lines until one contains part, within one 15-second deadline for the whole call. Lines
    /// before the match are consumed and kept in seen, so a later WaitLine never sees them again.
    /// Math.Max keeps the timeout at 1 ms or more, because -1 would mean wait forever and lower
    /// values make TryTake throw.
    /// </summary>
    static string WaitLine(BlockingCollection<string> lines, string part, List<string> seen)
    {
        string l;
        DateTime end = DateTime.UtcNow.AddSeconds(15);
        while (lines.TryTake(out l, (int)Math.Max(1, (end - DateTime.UtcNow).TotalMilliseconds)))
        {
            seen.Add(l);
            if (l.Contains(part)) return l;
        }
        throw new Exception("no '" + part + "' line; saw:\n" + string.Join("\n", seen));
    }

    // Listener frames: a disconnect confirms with its own type byte, and an unknown byte is stepped over.
    [Fact]
    public void Listener_frames_disconnect_and_resync_after_an_unknown_byte()
    {
        var lv = new LanviNo.LanviNo();
        var events = new List<string>();
        lv.TerminalConnected += n => events.Add("+" + n);
        lv.TerminalDisconnected += n => events.Add("-" + n);
        // GetUninitializedObject skips the constructor, so no socket is opened; only the listener
        // field is set before frames are fed in directly.
        var client = (GisClient_FortListener)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(GisClient_FortListener));
        client.listener = new Listener { Scrutiny = lv, IMEIs = new List<long>() };
        client.RazBor(Hex("FF 0C 0000000000000042 0C"));
        client.RazBor(Hex("0D 0000000000000042 0D"));
        // Connect and disconnect both report object 66, the number carried in both frames; the
        // leading unknown byte changes nothing.
        Assert.Equal(new[] { "+66", "-66" }, events);
        // The disconnect removes the object from IMEIs again.
        Assert.Empty(client.listener.IMEIs);
    }

    [Fact]
    public void L3_packets_and_commands_pass_through_the_listener()
    {
        string root = RepoRoot();
        string work = Path.Combine(Path.GetTempPath(), "lanvino_l3_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(work);
        // an object number above 2^32 checks that the listener's 64-bit numbers are read whole
        const long objectId = (1L << 32) + 42;
        // Each line names the object number, the IMEI and the terminal type that the listener
        // script maps connections to.
        File.WriteAllText(Path.Combine(work, "terminals.txt"), objectId + " " + Imei + " Fort\n");
        // The control and server ports are UDP and link LanviNo to the listener; the TCP port is
        // where the terminal script connects.
        int ctl = FreePort(true), srv = FreePort(true), tcp = FreePort(false);

        // Blocking collections let the test wait with timeouts for events raised while the scripts
        // talk to LanviNo.
        var connected = new BlockingCollection<long>();
        var disconnected = new BlockingCollection<long>();
        var sent = new BlockingCollection<long>();
        var texts = new BlockingCollection<string>();
        var lv = new LanviNo.LanviNo();
        lv.TerminalConnected += n => connected.Add(n);
        lv.TerminalDisconnected += n => disconnected.Add(n);
        lv.TerminalSendedKom += n => sent.Add(n);
        lv.TerminalSendedText += (n, t) => texts.Add(n + ":" + t);

        var listenerOut = new BlockingCollection<string>();
        var terminalOut = new BlockingCollection<string>();
        var seen = new List<string>();
        Process listener = null, terminal = null;
        try
        {
            listener = Python(Path.Combine(root, "stubs", "MultiListener", "multilistener.py"),
                string.Format("--ctl-port {0} --server-port {1} --tcp {2} --udp \"\" --terminals \"{3}\" --spool \"{4}\"",
                    ctl, srv, tcp, Path.Combine(work, "terminals.txt"), Path.Combine(work, "spool")), listenerOut);
            // LanviNo connects only after the script prints "ready", so its ports are already
            // bound.
            WaitLine(listenerOut, "ready", seen);
            lv.Connect2Listener(ctl, srv);
            WaitLine(listenerOut, "server connected", seen);

            terminal = Python(Path.Combine(root, "stubs", "terminal", "terminal.py"),
                string.Format("\"{0}\" --port {1} --interval 0.3 --wait 6 --reply OK", Path.Combine(root, "stubs", "terminal", "fort2x.hex"), tcp), terminalOut);
            long num;
            Assert.True(connected.TryTake(out num, 15000), "TerminalConnected");
            Assert.Equal(objectId, num);

            // a byte command is reported handed to the terminal; a text command is answered by the terminal's text
            lv.SendKom(objectId, (byte)5);
            Assert.Contains("command received: 05 ", WaitLine(terminalOut, "command received", seen));
            Assert.True(sent.TryTake(out num, 10000), "TerminalSendedKom");
            Assert.Equal(objectId, num);
            string text;
            // The byte command also brings back a text from the terminal; it is taken here so the
            // next take waits for the answer to "info".
            Assert.True(texts.TryTake(out text, 10000), "TerminalSendedText");
            lv.SendKom(objectId, "info");
            Assert.Contains("'info'", WaitLine(terminalOut, "command received", seen));
            Assert.True(texts.TryTake(out text, 10000), "TerminalSendedText");
            Assert.Equal(objectId + ":OK", text);
            // A text command must not raise TerminalSendedKom.
            Assert.Equal(0, sent.Count);

            // The terminal script exits by itself after its wait, and the disconnect event
            // follows.
            Assert.True(terminal.WaitForExit(20000));
            Assert.True(disconnected.TryTake(out num, 10000), "TerminalDisconnected");
            Assert.Equal(objectId, num);

            // what the listener stored for the poller is what the terminal sent, and Razbor reads it
            string[] stored = File.ReadAllLines(Path.Combine(work, "spool", "fm_p" + Imei + ".hex"));
            Assert.Equal(2, stored.Length);
            foreach (string line in stored)
            {
                Terminal_Paket tp;
                Assert.True(lv.Razbor(Hex(line), out tp));
                Assert.Equal(Imei, tp.TerminalInfo.IMEI);
                Assert.Equal(Protocol_Type.Fort_2x, tp.ProtocolType);
            }
        }
        finally
        {
            // Kills any script still running, so a failed assertion leaves no processes behind;
            // errors while deleting the work folder are ignored.
            foreach (var p in new[] { terminal, listener })
                if (p != null && !p.HasExited) p.Kill();
            try { Directory.Delete(work, true); } catch { }
        }
    }
}
