/*
 * Serializes one Terminal_Paket into a V3 binary frame: a short header, the identifier written by
 * V3_GetIMEI, a terminal-info section that is always written, then optional GPS, GSM, I/O and
 * extended sections, each opened by a marker byte and a one-byte length. Everything is built in a
 * 1024-byte scratch buffer with one write cursor i that only moves forward, so bytes past the
 * cursor are still zero and some fields are assembled in place by OR-ing or incrementing them.
 * Inside a section each item is written only when its value is set, and its tag byte names the
 * item and often also how many value bytes follow. Numbers go out either big-endian in the fewest
 * bytes that hold them or as two-digit BCD pairs that ConvertStrtoBCD makes from zero-padded
 * decimal strings. The total length is patched into the header last, and any exception leaves an
 * empty array and a false result.
 */
using System;

namespace LanviNo
{
	public partial class LanviNo
	{
        /// <summary>
        /// Returns true with data holding exactly the frame's bytes, or false with a zero-length
        /// array when anything in the body throws; no partial frame is ever returned.
        /// </summary>
        public bool ConvertToV3(Terminal_Paket TerminalPaket, out Byte[] data)
        {
            bool result = true;
            try
            {
                // Scratch buffer with a fixed upper bound: a frame that would pass 1024 bytes
                // throws IndexOutOfRangeException, which the catch below turns into an empty
                // result.
                Byte[] pack = new Byte[1024];
                int i = 0;
                int j;
                // Header bytes 0 to 4: two fixed bytes, the protocol byte, then two length bytes
                // left at 0 here and overwritten with the final frame length at the end.
                pack[0] = (Byte)0xDA;
                pack[1] = 1;
                pack[2] = V3_GetProtocol(TerminalPaket.ProtocolType);
                pack[3] = 0;
                pack[4] = 0;
                // V3_GetIMEI writes starting at offset 5 and returns the next free index, so the
                // identifier's width is decided there and not here.
                i = V3_GetIMEI(TerminalPaket, ref pack, 5);
                // Start of the terminal-info section. b counts the bytes after the length byte,
                // and b1 remembers where that length byte sits so it can be filled in once all
                // items are written.
                pack[i++] = (Byte)0x1F;
                Byte b = 0;
                int b1 = i;
                i++;//dlina info

                // V3_GetTimeTI writes at i but does not move the cursor, so the caller adds 7 to
                // both i and b; if that method's output size ever changes, these two lines must
                // change with it.
                V3_GetTimeTI(TerminalPaket, ref pack, i);
                i += 7;
                b += 7;

                // Only the exact value 1 emits the single flag byte; any other value writes
                // nothing.
                if (TerminalPaket.TerminalInfo.CaseOpen == 1)
                {
                    pack[i++] = (Byte)0x21;
                    b++;
                }
                // The tag code grows by one for each extra value byte, so the reader learns the
                // width from the tag. Example: State 300 is above 0xFF, so tag 50 is written, then
                // 0x01 and 0x2C, and b grows by 3.
                if (TerminalPaket.TerminalInfo.State > 0)
                {
                    j = TerminalPaket.TerminalInfo.State;
                    if (j <= 0xFF)
                    {
                        pack[i++] = (Byte)(38 + 11);
                        pack[i++] = (Byte)(j);
                        b += 2;
                    }
                    if ((j > 0xFF) && (j <= 0xFFFF))
                    {
                        pack[i++] = (Byte)(38 + 12);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 3;
                    }
                    if ((j > 0xFFFF) && (j <= 0xFFFFFF))
                    {
                        pack[i++] = (Byte)(38 + 13);
                        pack[i++] = (Byte)(j >> 16);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 4;
                    }
                    if ((j > 0xFFFFFF))
                    {
                        pack[i++] = (Byte)(38 + 14);
                        pack[i++] = (Byte)(j >> 24);
                        pack[i++] = (Byte)(j >> 16);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 5;
                    }
                }
                // Same width-in-tag scheme as State, using tag codes 65 to 68 for one to four
                // big-endian bytes.
                if (TerminalPaket.TerminalInfo.ActionNumber > 0)
                {
                    j = TerminalPaket.TerminalInfo.ActionNumber;
                    if (j <= 0xFF)
                    {
                        pack[i++] = (Byte)(38 + 27);
                        pack[i++] = (Byte)(j);
                        b += 2;
                    }
                    if ((j > 0xFF) && (j <= 0xFFFF))
                    {
                        pack[i++] = (Byte)(38 + 28);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 3;
                    }
                    if ((j > 0xFFFF) && (j <= 0xFFFFFF))
                    {
                        pack[i++] = (Byte)(38 + 29);
                        pack[i++] = (Byte)(j >> 16);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 4;
                    }
                    if ((j > 0xFFFFFF))
                    {
                        pack[i++] = (Byte)(38 + 30);
                        pack[i++] = (Byte)(j >> 24);
                        pack[i++] = (Byte)(j >> 16);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 5;
                    }
                }
                // Encoded as four BCD digits of the value times 100, rounded and capped at 9999.
                // Example: 5.5 gives 550, padded to "0550", written as 0x05 and 0x50.
                if (TerminalPaket.TerminalInfo.IntPower > 0)
                {
                    double d = (TerminalPaket.TerminalInfo.IntPower) * 100.0F;
                    d = Math.Round(d);
                    if (d > 9999.0) d = 9999.0;
                    string example = d.ToString();
                    while (example.Length < 4)
                        example = "0" + example;
                    pack[i++] = (Byte)(38 + 44);
                    pack[i++] = ConvertStrtoBCD(example.Substring(0, 2));
                    pack[i++] = ConvertStrtoBCD(example.Substring(2, 2));
                    b += 3;
                }
                // Same four-digit BCD encoding as IntPower, under its own tag code.
                if (TerminalPaket.TerminalInfo.ExtPower > 0)
                {
                    double d = (TerminalPaket.TerminalInfo.ExtPower) * 100.0F;
                    d = Math.Round(d);
                    if (d > 9999.0) d = 9999.0;
                    string example = d.ToString();
                    while (example.Length < 4)
                        example = "0" + example;
                    pack[i++] = (Byte)(38 + 60);
                    pack[i++] = ConvertStrtoBCD(example.Substring(0, 2));
                    pack[i++] = ConvertStrtoBCD(example.Substring(2, 2));
                    b += 3;
                }
                // Only one- and two-byte forms exist here, so a RestartCount above 0xFFFF writes
                // no item at all.
                if (TerminalPaket.TerminalInfo.RestartCount > 0)
                {
                    j = TerminalPaket.TerminalInfo.RestartCount;
                    if (j <= 0xFF)
                    {
                        pack[i++] = (Byte)(38 + 75);
                        pack[i++] = (Byte)(j);
                        b += 2;
                    }
                    if ((j > 0xFF) && (j <= 0xFFFF))
                    {
                        pack[i++] = (Byte)(38 + 76);
                        pack[i++] = (Byte)(j >> 8);
                        pack[i++] = (Byte)(j);
                        b += 3;
                    }
                }
                // The length is written only after every item is placed. Because b is a byte, a
                // section's length is kept modulo 256.
                pack[b1] = b;//dlina

                // GPS section, present only when GPSData is set; it reuses b and b1 for its own
                // length byte.
                if (TerminalPaket.GPSData != null)
                {
                    pack[i++] = (Byte)0x2F;
                    b = 0;
                    b1 = i;
                    i++;//dlina info
                    // A valid fix writes a 17-byte block: tag, five latitude bytes, five longitude
                    // bytes, then two each for speed, direction and altitude.
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        pack[i++] = (Byte)0x41;
                        // Hemisphere byte for latitude: 0x10 when south of the equator, otherwise
                        // 0x00.
                        if (TerminalPaket.GPSData.Latitude < 0)
                            pack[i++] = (Byte)0x10;
                        else
                            pack[i++] = (Byte)0x00;
                        // Latitude goes out as BCD degrees, whole minutes, and four digits of
                        // fractional minutes. Example: 55.5 gives degrees 55, minutes 55.5*60 -
                        // 55*60 = 30, fraction 0, so the bytes are 0x55, 0x30, 0x00, 0x00.
                        double d = Math.Abs(TerminalPaket.GPSData.Latitude);
                        double d1 = Math.Truncate(d);
                        pack[i++] = ConvertStrtoBCD(d1.ToString("##"));
                        d = (d * 60) - (d1 * 60);
                        d1 = Math.Truncate(d);
                        pack[i++] = ConvertStrtoBCD(d1.ToString("##"));
                        // The fraction of a minute is scaled to four digits. Format "####" prints
                        // 0 as an empty string, and the padding loop then turns that into "0000".
                        d = (d * 10000) - (d1 * 10000);
                        d1 = Math.Round(d);
                        String example = d1.ToString("####");
                        while (example.Length < 4)
                            example = "0" + example;
                        pack[i++] = ConvertStrtoBCD(example.Substring(0, 2));
                        pack[i++] = ConvertStrtoBCD(example.Substring(2, 2));

                        // The longitude flag byte is built in place at pack[i]. This relies on the
                        // untouched buffer being zero: the high nibble gets 0x10 for west, and the
                        // low bit is set below for 100 degrees or more.
                        if (TerminalPaket.GPSData.Longitude < 0)
                            pack[i] = (Byte)0x10;
                        d = Math.Abs(TerminalPaket.GPSData.Longitude);
                        // Only two BCD digits of degrees fit, so the hundreds digit moves into the
                        // flag byte. Example: -120.25 gives flag 0x11, degrees 20, minutes 15,
                        // fraction 0, so the bytes are 0x11, 0x20, 0x15, 0x00, 0x00.
                        if (d >= 100)
                        {
                            d -= 100;
                            pack[i]++;
                        }
                        d1 = Math.Truncate(d);
                        // The cursor is advanced only here, after both possible writes into the
                        // flag byte are done.
                        i++;
                        pack[i++] = ConvertStrtoBCD(d1.ToString("##"));
                        d = (d * 60) - (d1 * 60);
                        d1 = Math.Truncate(d);
                        pack[i++] = ConvertStrtoBCD(d1.ToString("##"));
                        d = (d * 10000) - (d1 * 10000);
                        d1 = Math.Round(d);
                        example = d1.ToString("####");
                        while (example.Length < 4)
                            example = "0" + example;
                        pack[i++] = ConvertStrtoBCD(example.Substring(0, 2));
                        pack[i++] = ConvertStrtoBCD(example.Substring(2, 2));

                        // Speed times 10, rounded and capped at 9999, as four BCD digits. Example:
                        // 63.5 gives "0635", written as 0x06 and 0x35.
                        d = Math.Round((TerminalPaket.GPSData.Speed) * 10);
                        if (d > 9999) d = 9999;
                        string speed = d.ToString("####");
                        while (speed.Length < 4)
                            speed = "0" + speed;
                        pack[i++] = ConvertStrtoBCD(speed.Substring(0, 2));
                        pack[i++] = ConvertStrtoBCD(speed.Substring(2, 2));

                        // Direction uses the same tenths encoding. Example: 270 gives 2700,
                        // written as 0x27 and 0x00.
                        d = Math.Round((TerminalPaket.GPSData.Direction) * 10);
                        if (d > 9999) d = 9999;
                        string dir = d.ToString("####");
                        while (dir.Length < 4)
                            dir = "0" + dir;
                        pack[i++] = ConvertStrtoBCD(dir.Substring(0, 2));
                        pack[i++] = ConvertStrtoBCD(dir.Substring(2, 2));

                        // Math.Abs drops the sign, 1000 is added, and the result is capped at
                        // 65000 and written as two big-endian bytes. Example: 250.4 rounds to 250,
                        // becomes 1250 (0x04E2), written as 0x04 and 0xE2.
                        d = Math.Round(Math.Abs(TerminalPaket.GPSData.Altitude)) + 1000;
                        if (d < 0) d = 0;
                        if (d > 65000) d = 65000;
                        int alt = (int)d;
                        pack[i++] = (Byte)(alt >> 8);
                        pack[i++] = (Byte)(alt);

                        b += 17;
                    }
                    // A 7-byte time block (tag plus day, month, two-digit year, hour, minute,
                    // second as BCD). It is written only when the GPS flag is set and
                    // TerminalInfo.TerminalTime is not DateTime.MinValue, but its digits come from
                    // TerminalPaket.Time.
                    if ((TerminalPaket.GPSData.gps_time == true) && (TerminalPaket.TerminalInfo.TerminalTime != DateTime.MinValue))
                    {
                        pack[i++] = (Byte)0x16;
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("dd"));
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("MM"));
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("yy"));
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("HH"));
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("mm"));
                        pack[i++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("ss"));
                        b += 7;
                    }
                    // GPS_off writes no state byte. The other states write 0x21 (invalid), 0x22
                    // (init) or 0x23 (valid).
                    if (TerminalPaket.GPSData.State != GPSstate.GPS_off)
                    {
                        switch (TerminalPaket.GPSData.State)
                        {
                            case GPSstate.GPS_off:
                                pack[i++] = (Byte)0x20;
                                b++;
                                break;
                            case GPSstate.GPS_invalid:
                                pack[i++] = (Byte)0x21;
                                b++;
                                break;
                            case GPSstate.GPS_init:
                                pack[i++] = (Byte)0x22;
                                b++;
                                break;
                            case GPSstate.GPS_valid:
                                pack[i++] = (Byte)0x23;
                                b++;
                                break;
                        }
                    }
                    // The plain GPS source writes nothing. GLONASS writes 0x31 and GPS_GLONASS
                    // writes 0x32.
                    if (TerminalPaket.GPSData.Source != GPSsource.GPS)
                    {
                        switch (TerminalPaket.GPSData.Source)
                        {
                            case GPSsource.GPS:
                                pack[i++] = (Byte)0x30;
                                b++;
                                break;
                            case GPSsource.GLONASS:
                                pack[i++] = (Byte)0x31;
                                b++;
                                break;
                            case GPSsource.GPS_GLONASS:
                                pack[i++] = (Byte)0x32;
                                b++;
                                break;
                        }
                    }
                    // Satellite counts share one byte with their tag, with 5 bits for the count.
                    // The value is cast to a byte first and then capped at 31, so 300 becomes 44
                    // and then 31, written as 0xDF.
                    if (TerminalPaket.GPSData.VisibleSatellites > 0)
                    {
                        byte count = (Byte)TerminalPaket.GPSData.VisibleSatellites;
                        if (count > 31) count = 31;
                        pack[i++] = (Byte)(0xC0 + count);
                        b++;
                    }
                    if (TerminalPaket.GPSData.TrackedSatellites > 0)
                    {
                        byte count = (Byte)TerminalPaket.GPSData.TrackedSatellites;
                        if (count > 31) count = 31;
                        pack[i++] = (Byte)(0xE0 + count);
                        b++;
                    }
                    // MDOP is scaled by 10 and truncated. Example: 1.5 gives 15, written as tag
                    // 161 and 0x0F. Values above 0xFFFF after scaling write nothing.
                    if (TerminalPaket.GPSData.MDOP > 0)
                    {
                        j = (int)(TerminalPaket.GPSData.MDOP * 10);
                        if (j <= 0xFF)
                        {
                            pack[i++] = (Byte)(160 + 1);
                            pack[i++] = (Byte)(j);
                            b += 2;
                        }
                        if ((j > 0xFF) && (j <= (0xFFFF)))
                        {
                            pack[i++] = (Byte)(160 + 2);
                            pack[i++] = (Byte)(j >> 8);
                            pack[i++] = (Byte)(j);
                            b += 3;
                        }
                    }
                    pack[b1] = b;//dlina
                }
                // GSM section, present only when GSMData is set, with its own marker and
                // back-patched length byte.
                if (TerminalPaket.GSMData != null)
                {
                    pack[i++] = (Byte)0x3F;
                    b = 0;
                    b1 = i;
                    i++;//dlina info
                    // GSM_unknown writes no state byte. GSM_none through GSM_wait write 0x11
                    // through 0x15.
                    if (TerminalPaket.GSMData.State != GSMstate.GSM_unknown)
                    {
                        switch (TerminalPaket.GSMData.State)
                        {
                            case GSMstate.GSM_unknown:
                                pack[i++] = (Byte)0x10;
                                b++;
                                break;
                            case GSMstate.GSM_none:
                                pack[i++] = (Byte)0x11;
                                b++;
                                break;
                            case GSMstate.GSM_voice:
                                pack[i++] = (Byte)0x12;
                                b++;
                                break;
                            case GSMstate.GSM_CSD:
                                pack[i++] = (Byte)0x13;
                                b++;
                                break;
                            case GSMstate.GSM_GPRS:
                                pack[i++] = (Byte)0x14;
                                b++;
                                break;
                            case GSMstate.GSM_wait:
                                pack[i++] = (Byte)0x15;
                                b++;
                                break;
                        }
                    }
                    // Error count uses the width-in-tag scheme with tags 0x21 to 0x24 for one to
                    // four big-endian bytes.
                    if (TerminalPaket.GSMData.Errors > 0)
                    {
                        j = TerminalPaket.GSMData.Errors;
                        if (j <= 0xFF)
                        {
                            pack[i++] = (Byte)0x21;
                            pack[i++] = (Byte)(j);
                            b += 2;
                        }
                        if ((j > 0xFF) && (j <= 0xFFFF))
                        {
                            pack[i++] = (Byte)0x22;
                            pack[i++] = (Byte)(j >> 8);
                            pack[i++] = (Byte)(j);
                            b += 3;
                        }
                        if ((j > 0xFFFF) && (j <= 0xFFFFFF))
                        {
                            pack[i++] = (Byte)0x23;
                            pack[i++] = (Byte)(j >> 16);
                            pack[i++] = (Byte)(j >> 8);
                            pack[i++] = (Byte)(j);
                            b += 4;
                        }
                        if ((j > 0xFFFFFF))
                        {
                            pack[i++] = (Byte)0x24;
                            pack[i++] = (Byte)(j >> 24);
                            pack[i++] = (Byte)(j >> 16);
                            pack[i++] = (Byte)(j >> 8);
                            pack[i++] = (Byte)(j);
                            b += 5;
                        }
                    }
                    // The test reads GSMStrength, but the value comes from _GSMStrength, scaled
                    // from 0–100 onto 0–31 and truncated. Example: 80 gives 24.8, then 24, written
                    // as 0xC0 + 24 = 0xD8.
                    if (TerminalPaket.GSMData.GSMStrength > 0)
                    {
                        double d = (TerminalPaket.GSMData._GSMStrength) * 31.0F / 100.0F;//новый расчет 03.03.2015
                        byte strength = (byte)d;
                        if (strength > 31) strength = 31;
                        pack[i++] = (Byte)(0xC0 + strength);
                        b++;
                    }
                    pack[b1] = b;//длина
                }
                // I/O section, present only when IOData is set, holding digital input and output
                // bitmasks and analog values.
                if (TerminalPaket.IOData != null)
                {
                    pack[i++] = (Byte)0x4F;
                    b = 0;
                    b1 = i;
                    i++;//dlina info
                    j = 0;
                    // The highest UnitId among the inputs decides how many mask bytes are needed.
                    // With no inputs, or only id 0, j stays 0 and no input mask is written.
                    foreach (DigitUnitsData dud in TerminalPaket.IOData.Inputs)
                    {
                        if (dud.UnitId > j)
                            j = dud.UnitId;
                    }
                    // Tags 0x11 to 0x14 announce one to four mask bytes, and b counts the tag plus
                    // those bytes. The mask bytes themselves are filled by the loop below.
                    if (j > 0)
                    {
                        if (j <= 7)
                        {
                            pack[i++] = (Byte)0x11;
                            b += 2;
                        }
                        if ((j > 7) && (j <= 0xF))
                        {
                            pack[i++] = (Byte)0x12;
                            b += 3;
                        }
                        if ((j > 0xF) && (j <= (0x17)))
                        {
                            pack[i++] = (Byte)0x13;
                            b += 4;
                        }
                        if ((j > (0x17)))
                        {
                            pack[i++] = (Byte)0x14;
                            b += 5;
                        }
                        // Input ii lands in bit 7 - (ii mod 8) of mask byte ii / 8, OR-ed into the
                        // still-zero buffer. Example: with j = 10 (two bytes), input 0 is bit 7 of
                        // the first byte and input 9 is bit 6 of the second.
                        for (int ii = 0; ii <= j; ii++)
                        {
                            if (ii <= 7)
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(ii) == true)
                                    a = (Byte)(1 << (7 - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            // The cursor moves to the next mask byte only when a byte is full and
                            // higher ids remain. Otherwise it stays on the current byte for the
                            // final advance after the loop.
                            if ((ii == 7) && (ii < j))
                                i++;
                            if ((ii > 7) && (ii <= 0xF))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(ii) == true)
                                    a = (Byte)(1 << (0xF - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            if ((ii == 0xF) && (ii < j))
                                i++;
                            if ((ii > 0xF) && (ii <= (0x17)))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(ii) == true)
                                    a = (Byte)(1 << (0x17 - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            if ((ii == (0x17)) && (ii < j))
                                i++;
                            if ((ii > (0x17)))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(ii) == true)
                                    a = (Byte)(1 << ((0x1F) - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                        }
                        // Steps past the last mask byte, which the loop leaves the cursor on.
                        i++;
                    }
                    // Outputs repeat the input encoding, with tags 0x21 to 0x24 and values from
                    // getDigitOutputValue.
                    j = 0;
                    foreach (DigitUnitsData dud in TerminalPaket.IOData.Outputs)
                    {
                        if (dud.UnitId > j)
                            j = dud.UnitId;
                    }
                    if (j > 0)
                    {
                        if (j <= 7)
                        {
                            pack[i++] = (Byte)0x21;
                            b += 2;
                        }
                        if ((j > 7) && (j <= 0xF))
                        {
                            pack[i++] = (Byte)0x22;
                            b += 3;
                        }
                        if ((j > 0xF) && (j <= (0x17)))
                        {
                            pack[i++] = (Byte)0x23;
                            b += 4;
                        }
                        if ((j > (0x17)))
                        {
                            pack[i++] = (Byte)0x24;
                            b += 5;
                        }
                        for (int ii = 0; ii <= j; ii++)
                        {
                            if (ii <= 7)
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(ii) == true)
                                    a = (Byte)(1 << (7 - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            if ((ii == 7) && (ii < j))
                                i++;
                            if ((ii > 7) && (ii <= 0xF))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(ii) == true)
                                    a = (Byte)(1 << (0xF - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            if ((ii == 0xF) && (ii < j))
                                i++;
                            if ((ii > 0xF) && (ii <= (0x17)))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(ii) == true)
                                    a = (Byte)(1 << (0x17 - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                            if ((ii == (0x17)) && (ii < j))
                                i++;
                            if ((ii > (0x17)))
                            {
                                byte a = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(ii) == true)
                                    a = (Byte)(1 << ((0x1F) - ii));
                                pack[i] = (Byte)(pack[i] | a);
                            }
                        }
                        i++;
                    }
                    // Each analog input with id below 32 and a positive value writes tag 0xC0 + id
                    // and four BCD digits of the value times 100. Example: id 2 with 12.5 gives
                    // 0xC2, 0x12, 0x50.
                    foreach (AnalogUnitsData aud in TerminalPaket.IOData.AnalogInputs)
                    {
                        if (aud.UnitId < 32)
                        {
                            if (aud.UnitData > 0)
                            {
                                pack[i++] = (Byte)(0xC0 + aud.UnitId);
                                b += 3;
                                double d = (aud.UnitData) * 100.0F;
                                d = Math.Round(d);
                                if (d > 9999.0) d = 9999.0;
                                string example = d.ToString();
                                while (example.Length < 4)
                                    example = "0" + example;
                                pack[i++] = ConvertStrtoBCD(example.Substring(0, 2));
                                pack[i++] = ConvertStrtoBCD(example.Substring(2, 2));
                            }
                        }
                    }

                    // The section length counts mask tags and bytes plus 3 bytes per analog item.
                    pack[b1] = b;
                }
                // Extended section, present only when ExtendedData is set. Each list entry is
                // dispatched on Extend_Type and cast to the matching class.
                if (TerminalPaket.ExtendedData != null)
                {
                    pack[i++] = (Byte)0x5F;
                    b = 0;
                    b1 = i;
                    i++;//dlina info
                    // If an entry's Extend_Type does not match its runtime class, the cast throws
                    // and the whole conversion fails through the catch.
                    foreach (Extends e in TerminalPaket.ExtendedData.list)
                    {
                        if (e.Extend_Type == ExtendType.ET_Counter)
                        {
                            Extends_Counter ec = (Extends_Counter)e;
                            // A counter writes tag 0x10 + CounterId, a byte giving the value width
                            // (1 to 6), then the value big-endian. Example: 70000 (0x011170) gives
                            // width 3, then 0x01, 0x11, 0x70, and b grows by 5.
                            if (ec.Value > 0)
                            {
                                pack[i++] = (byte)(0x10 + ec.CounterId);
                                Int64 v = ec.Value;
                                if (v <= 255)
                                {
                                    pack[i++] = 1;
                                    pack[i++] = (Byte)(v);
                                    b += 3;
                                }
                                if (v > 255 && (v <= 65535))
                                {
                                    pack[i++] = 2;
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 4;
                                }
                                if (v > 65535 && v <= 16777215)
                                {
                                    pack[i++] = 3;
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 5;
                                }
                                if (v > 16777215 && v <= 4294967295)
                                {
                                    pack[i++] = 4;
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 6;
                                }
                                if (v > 4294967295 && v <= 1099511627775)
                                {
                                    pack[i++] = 5;
                                    pack[i++] = (Byte)(v >> 32);
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 7;
                                }
                                if (v > 1099511627775)
                                {
                                    pack[i++] = 6;
                                    pack[i++] = (Byte)(v >> 40);
                                    pack[i++] = (Byte)(v >> 32);
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 8;
                                }
                            }
                        }
                        // CAN data is a fixed 28-byte payload after the tag and length byte: speed
                        // 1, gas 1, fuel counter 6, tank 1, RPM 2, axle 4, motor hours 6, Probeg 6
                        // and temperature 1.
                        if (e.Extend_Type == ExtendType.ET_CAN)
                        {
                            Extends_CAN ec = (Extends_CAN)e;
                            pack[i++] = (byte)0x21;
                            pack[i++] = 28;
                            pack[i++] = (Byte)ec.Speed;
                            pack[i++] = (Byte)ec.Gas;
                            // The fuel counter in tenths is written as 12 BCD digits in 6 bytes.
                            // Example: 1234.5 gives "000000012345", written as 00 00 00 01 23 45.
                            Int64 t = (Int64)Math.Round(ec.FuelCounter * 10);
                            string f = t.ToString();
                            while (f.Length < 12)
                                f = "0" + f;
                            pack[i++] = ConvertStrtoBCD(f.Substring(0, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(2, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(4, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(6, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(8, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(10, 2));
                            pack[i++] = (Byte)ec.FuelTank;
                            t = ec.RPM;
                            // RPM is written as four BCD digits. Example: 1800 gives 0x18 and
                            // 0x00.
                            f = t.ToString();
                            while (f.Length < 4)
                                f = "0" + f;
                            pack[i++] = ConvertStrtoBCD(f.Substring(0, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(2, 2));
                            if (ec.NagruzkaOsi != null)
                            {
                                // AxisNumb fills the high nibble and OverlapCount is added into
                                // the low one; Weight times 10 follows in three big-endian bytes.
                                // Example: 1500 gives 15000 (0x3A98), written as 0x00, 0x3A, 0x98.
                                // Without NagruzkaOsi, four zero bytes keep the payload at 28
                                // bytes.
                                pack[i++] = (Byte)((((Byte)ec.NagruzkaOsi.AxisNumb) << 4) + ec.NagruzkaOsi.OverlapCount);
                                int a = (int)Math.Round(ec.NagruzkaOsi.Weight * 10);
                                pack[i++] = (Byte)(a >> 16);
                                pack[i++] = (Byte)(a >> 8);
                                pack[i++] = (Byte)(a);
                            }
                            else
                            {
                                pack[i++] = 0; pack[i++] = 0; pack[i++] = 0; pack[i++] = 0;
                            }
                            // Motor hours and Probeg are each written in hundredths as 12 BCD
                            // digits, using the same padding as the fuel counter.
                            t = (Int64)Math.Round(ec.MotoHoursCounter * 100);
                            f = t.ToString();
                            while (f.Length < 12)
                                f = "0" + f;
                            pack[i++] = ConvertStrtoBCD(f.Substring(0, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(2, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(4, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(6, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(8, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(10, 2));
                            t = (Int64)Math.Round(ec.Probeg * 100);
                            f = t.ToString();
                            while (f.Length < 12)
                                f = "0" + f;
                            pack[i++] = ConvertStrtoBCD(f.Substring(0, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(2, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(4, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(6, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(8, 2));
                            pack[i++] = ConvertStrtoBCD(f.Substring(10, 2));
                            // Temperature is offset by 40 so that -40 becomes 0. Example: 25 gives
                            // 65.
                            pack[i++] = (Byte)(ec.Temp + 40);
                            // 30 bytes: the tag, the length byte 28, and the 28-byte payload.
                            b += 30;
                        }
                        // This sensor item is written only if at least one of its fields is
                        // positive. Unlike the rest of the frame, Value and Freq go low byte
                        // first: Value 1000 (0x03E8) gives 0xE8, then 0x03.
                        if (e.Extend_Type == ExtendType.ET_DUTstrelaD232)
                        {
                            Extends_DUTstrelaD232 ed = (Extends_DUTstrelaD232)e;
                            if (ed.Temp > 0 || ed.Value > 0 || ed.Freq > 0)
                            {
                                pack[i++] = (byte)0x35;
                                pack[i++] = (Byte)(ed.Temp);
                                pack[i++] = (Byte)(ed.Value);
                                pack[i++] = (Byte)(ed.Value >> 8);
                                pack[i++] = (Byte)(ed.Freq);
                                pack[i++] = (Byte)(ed.Freq >> 8);
                                b += 6;
                            }
                        }
                        // The RFID uses the same width byte and big-endian layout as counters,
                        // under the fixed tag 0x1A.
                        if (e.Extend_Type == ExtendType.ET_RFID1)
                        {
                            Extends_RFID1 ed = (Extends_RFID1)e;
                            if (ed.RFID > 0)
                            {
                                pack[i++] = (byte)0x1A;
                                Int64 v = ed.RFID;
                                if (v <= 255)
                                {
                                    pack[i++] = 1;
                                    pack[i++] = (Byte)(v);
                                    b += 3;
                                }
                                if (v > 255 && (v <= 65535))
                                {
                                    pack[i++] = 2;
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 4;
                                }
                                if (v > 65535 && v <= 16777215)
                                {
                                    pack[i++] = 3;
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 5;
                                }
                                if (v > 16777215 && v <= 4294967295)
                                {
                                    pack[i++] = 4;
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 6;
                                }
                                if (v > 4294967295 && v <= 1099511627775)
                                {
                                    pack[i++] = 5;
                                    pack[i++] = (Byte)(v >> 32);
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 7;
                                }
                                if (v > 1099511627775)
                                {
                                    pack[i++] = 6;
                                    pack[i++] = (Byte)(v >> 40);
                                    pack[i++] = (Byte)(v >> 32);
                                    pack[i++] = (Byte)(v >> 24);
                                    pack[i++] = (Byte)(v >> 16);
                                    pack[i++] = (Byte)(v >> 8);
                                    pack[i++] = (Byte)(v);
                                    b += 8;
                                }

                            }
                        }
                    }
                    pack[b1] = b;
                }

                // The final cursor is the whole frame length, header included, stored big-endian
                // in bytes 3 and 4. Example: 300 bytes gives 0x01 and 0x2C.
                pack[3] = (Byte)(i >> 8);
                pack[4] = (Byte)(i);
                // Only the used part of the scratch buffer is copied out, so data.Length equals
                // the length stored in the header.
                data = new Byte[i];
                for (j = 0; j < i; j++)
                {
                    data[j] = pack[j];
                }
            }
            catch
            {
                // Any failure (buffer overrun, null sub-objects such as TerminalInfo, a failed
                // cast) ends here. The caller gets a zero-length array and false, never a
                // half-built frame.
                data = new Byte[0];
                result = false;
            }
            return result;
        }
    }
}
