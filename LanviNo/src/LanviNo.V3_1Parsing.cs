/*
 * Decodes a binary terminal packet into a Terminal_Paket. Version byte data[1] == 1 goes whole to
 * Razbor_V3, and version 2 is parsed here. The header holds a protocol byte, a big-endian size and
 * a type byte, which may be followed by an eight-byte IMEI. A cursor then walks tagged blocks:
 * 0x1F terminal state and clock, 0x2F GPS, 0x3F GSM, 0x4F digital and analog I/O, and 0x5F
 * extended sensors. Each block has a length byte and entries whose high nibble picks a field and
 * whose low nibble gives a size or variant. Fields are written into the shared TerminalPaket as
 * they are met, so a later entry of the same kind overwrites an earlier one, and the bool result
 * drops to false on header mismatch, stalled or overrunning entries, unparsable dates or any
 * caught exception.
 */
using System;
using System.Globalization;

namespace LanviNo
{
    public partial class LanviNo      
    {
        /// <summary>
        /// Returns false at once for an unknown version, an oversized declared length or an entry
        /// that consumes no bytes. An unknown block tag ends parsing with the flag gathered so far.
        /// Otherwise the method walks blocks until the cursor reaches the declared size.
        /// TerminalPaket is assigned on every path, and whatever was decoded before an early stop
        /// stays in it.
        /// </summary>
        public bool Razbor_V3_1(byte[] data, out Terminal_Paket TerminalPaket)
        {
            // The result starts true and is only ever lowered. Most problems lower it and let
            // parsing continue, while the early returns stop the walk at that point.
            bool res = true;
            // Assigned before any return so the out parameter is set on every path, including the
            // version-mismatch exit just below.
            TerminalPaket = new Terminal_Paket();

           
            // Version byte 1 is handed whole to the older parser, which assigns TerminalPaket
            // itself and so replaces the object created above.
            if (data[1] == 1) return Razbor_V3(data, out TerminalPaket);
            // Any version byte other than 1 or 2 is rejected, leaving the freshly created, empty
            // packet in the out parameter.
            if (data[1] != 2)
            {
                res = false;
                return res;
            }

            // Everything after the version check is inside this try, so an index past the end of
            // data or a failed int or double parse in any block lands in the catch with the result
            // false.
            try
            { 
                // Byte 2 is passed to V3_WhatProtocol, and its answer becomes the packet's
                // protocol type.
                TerminalPaket.ProtocolType = this.V3_WhatProtocol(data[2]);

                // Size is big-endian from bytes 3 and 4; for example, 0x01, 0x2C gives 1*256 + 44
                // = 300. The block loop compares the absolute cursor with this value, so it acts
                // as an end offset counted from data[0].
                int size = data[3] * 256 + data[4];
                // A declared size beyond the array fails at once. A smaller size only shortens the
                // block loop, because each block still reads as many bytes as its own length byte
                // says.
                if (size > data.Length) return false;

                // p_n is the cursor into data for the whole method. It starts on the type byte at
                // index 5.
                int p_n = 5;
                // The type byte chooses current or black-box data, and also whether an IMEI in
                // bytes 6 to 13 follows (0x5D, 0x5E) or not (0x5A, 0x5B).
                switch (data[5])
                {
                    case 0x5D:
                        {
                            TerminalPaket.PakType = PaketType.PT_current;
                            // The IMEI text is the helper's output for the eight bytes 6 to 13,
                            // concatenated in order.
                            string IMEI = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) +
                                ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) +
                                ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) +
                                ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);
                            // Substring(1) drops the first character of that text. If each byte
                            // yields two digits, the sixteen characters become a fifteen-character
                            // IMEI.
                            TerminalPaket.TerminalInfo.IMEI = IMEI.Substring(1);
                            // Skips the eight IMEI bytes, so the increment after the switch puts
                            // the first block at index 14.
                            p_n += 8;
                        }
                        break;
                    case 0x5E: //блэкбокс - черный ящик
                        {
                            // Same layout as 0x5D; only the packet type differs.
                            TerminalPaket.PakType = PaketType.PT_BlackBox;
                            string IMEI = ConvertBCDtoStr(data[6]) + ConvertBCDtoStr(data[7]) +
                                ConvertBCDtoStr(data[8]) + ConvertBCDtoStr(data[9]) +
                                ConvertBCDtoStr(data[10]) + ConvertBCDtoStr(data[11]) +
                                ConvertBCDtoStr(data[12]) + ConvertBCDtoStr(data[13]);


                            // As for 0x5D, the first character of the joined text is dropped.
                            TerminalPaket.TerminalInfo.IMEI = IMEI.Substring(1);
                            p_n += 8;
                        }
                        break;
                    // Without an IMEI the header ends at the type byte, and the first block starts
                    // at index 6.
                    case 0x5A: TerminalPaket.PakType = PaketType.PT_current; break;
                    case 0x5B: TerminalPaket.PakType = PaketType.PT_BlackBox; break;
                    // An unknown type byte is still walked as though no IMEI followed, with blocks
                    // starting at index 6.
                    default: TerminalPaket.PakType = PaketType.PT_unknown; break;
                }
                // Steps past the type byte (index 5) or the last IMEI byte (index 13) onto the
                // first block tag.
                p_n++;
                //extend
                while (p_n < size)
                {
                    // Remembers where this block started. If no tag case below matches, p_n stays
                    // here and the check at the end of the loop stops parsing.
                    int exB_st = p_n;
                    // Each block begins with a tag byte, followed by a one-byte length and then
                    // that many bytes of entries.
                    switch (data[p_n])
                    {
                        // Tag 0x1F carries terminal clock values, the case flag, state, action
                        // number, supply voltages and the restart count.
                        case 0x1F:
                            {
                                p_n++;
                                // The length byte caps a block at 255 entry bytes. After this read
                                // p_n points at the first entry, and i is the offset within the
                                // block.
                                int exB_size = data[p_n++];

                                int i = 0;
                                // Each pass decodes one entry at data[p_n + i]. The first switch
                                // tests the entry's full code byte, and the second tests only its
                                // high nibble.
                                while (i < exB_size)
                                {
                                    // Records where the entry began so that a byte neither switch
                                    // understood can be caught by the no-progress check at the end
                                    // of the pass.
                                    int exB_n = i;
                                    // param is taken before the first switch moves i, e.g. 0x23
                                    // gives 2. The full codes handled first have high nibbles 0,
                                    // 1, 0xA and 0xB, and the second switch handles only 2 to 7,
                                    // so one entry is never decoded twice.
                                    byte param = (byte)((data[p_n + i] & 0xF0) >> 4);
                                    switch (data[p_n + i])
                                    {
                                        // Code 0x0E is followed by a four-byte little-endian count
                                        // of seconds since 1970; for example, 0x10 0x0E 0x00 0x00
                                        // gives 16 + 14*256 = 3600, one hour after the epoch.
                                        case 0x0E://utc large
                                            {
                                                // Steps past the code byte so the reads below start
                                                // on the first timestamp byte.
                                                i++;
                                                // The first byte is the least significant. Each i++
                                                // moves to the next byte, and C# evaluates the
                                                // operands left to right.
                                                long unixTimestamp = (long)(data[p_n + i++] + data[p_n + i++] * 256 +
                                                    data[p_n + i++] * 256 * 256) + (long)(data[p_n + i++] * 256 * 256 * 256);
                                                // The epoch is built with an unspecified
                                                // DateTimeKind, so the result is marked neither UTC
                                                // nor local.
                                                DateTime dt2 = new DateTime(1970, 1, 1, 0, 0, 0);
                                                TerminalPaket.TerminalInfo.TerminalTime = dt2.AddSeconds(unixTimestamp);
                                                // The packet time follows the terminal clock. A
                                                // later time entry in the same packet, or in the GPS
                                                // block, overwrites it.
                                                TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                                                TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                                            }; break;
                                        // Code 0x16 is followed by six bytes in the order day,
                                        // month, year, hour, minute, second.
                                        case 0x16://utc normal   
                                            {
                                                i++;

                                                // Builds text of the form day.month.&&year
                                                // hour:minute:second. The "&&" marker shows where a
                                                // century prefix may be inserted.
                                                string date = ConvertBCDtoStr(data[p_n + i++]) + "." + ConvertBCDtoStr(data[p_n + i++]) +
                                                    ".&&" + ConvertBCDtoStr(data[p_n + i++]) + " " +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]);
                                                try
                                                {
                                                    // Four characters from the marker are the "&&" and
                                                    // the next two characters. With the marker removed,
                                                    // these leave the two-digit year, e.g. "&&21" gives
                                                    // "21".
                                                    string year = date.Substring(date.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int d = -1;
                                                    if (int.TryParse(year, out d))
                                                    {
                                                        // Two-digit years below 90 are given the prefix 20,
                                                        // which makes a four-digit year.
                                                        if (d < 90)
                                                            date = date.Replace("&&", "20");
                                                    }
                                                    // For years of 90 and above, or year text that is
                                                    // not a number, the marker is simply removed, and
                                                    // the ru-RU culture decides the century of the
                                                    // two-digit year.
                                                    date = date.Replace("&&", "");
                                                    // The ru-RU culture reads day, then month, then
                                                    // year, so the result does not depend on the culture
                                                    // the server runs under.
                                                    TerminalPaket.TerminalInfo.TerminalTime = DateTime.Parse(date,
                                           System.Globalization.CultureInfo.CreateSpecificCulture("ru-RU"));
                                                    TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                                                    TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                                                }
                                                catch
                                                {
                                                    // On a parse failure the packet time falls back to
                                                    // the server's current UTC time and the result
                                                    // drops. i has already moved past the six bytes, so
                                                    // parsing continues with the next entry.
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    res = false;
                                                }
                                            }; break;
                                        // Code 0xB4 is decoded exactly like 0x0E: four
                                        // little-endian seconds since 1970, written to both
                                        // terminal time and packet time.
                                        case 0xB4:
                                            {
                                                i++;
                                                // This uses the same byte order and left-to-right
                                                // consumption as the 0x0E case.
                                                long unixTimestamp = (long)(data[p_n + i++] + data[p_n + i++] * 256 +
                                                    data[p_n + i++] * 256 * 256) + (long)(data[p_n + i++] * 256 * 256 * 256);
                                                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                                                TerminalPaket.TerminalInfo.TerminalTime = dt.AddSeconds(unixTimestamp);
                                                TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                                                TerminalPaket.TimeSource = Time_Source.TS_Terminal;

                                            }; break;
                                        // Code 0xA4 is handled the same way as 0x0E and 0xB4.
                                        case 0xA4:
                                            {
                                                i++;
                                                long unixTimestamp = (long)(data[p_n + i++] + data[p_n + i++] * 256 +
                                                    data[p_n + i++] * 256 * 256) + (long)(data[p_n + i++] * 256 * 256 * 256);
                                                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                                                TerminalPaket.TerminalInfo.TerminalTime = dt.AddSeconds(unixTimestamp);
                                                TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                                                TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                                            }; break;
                                        // Code 0xB6 carries the same six-byte date as 0x16, but it
                                        // sets only the packet time, marked as server-sourced.
                                        // TerminalInfo.TerminalTime is left as it was.
                                        case 0xB6://server
                                            {
                                                i++;

                                                // The same day.month.&&year text is built as in the
                                                // 0x16 case.
                                                string date = ConvertBCDtoStr(data[p_n + i++]) + "." + ConvertBCDtoStr(data[p_n + i++]) +
                                                    ".&&" + ConvertBCDtoStr(data[p_n + i++]) + " " +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]);
                                                try
                                                {

                                                    // The year is extracted and given its century
                                                    // exactly as in the 0x16 case.
                                                    string year = date.Substring(date.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int d = -1;
                                                    if (int.TryParse(year, out d))
                                                    {
                                                        if (d < 90)
                                                            date = date.Replace("&&", "20");

                                                    }
                                                    date = date.Replace("&&", "");
                                                    // ru-RU parsing keeps the day-before-month order
                                                    // independent of the server culture.
                                                    TerminalPaket.Time = DateTime.Parse(date,
                                           System.Globalization.CultureInfo.CreateSpecificCulture("ru-RU"));

                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                }
                                                catch
                                                {
                                                    // On failure the server's current UTC time is used
                                                    // and the result drops, as in the 0x16 case.
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    res = false;
                                                }
                                            }; break;
                                        // Code 0xA6 carries the same six-byte date and marks the
                                        // packet time as GPS-sourced. A later GPS block reads that
                                        // mark to set gps_time.
                                        case 0xA6://GPS
                                            {
                                                i++;

                                                // The same day.month.&&year text is built as in the
                                                // 0x16 case.
                                                string date = ConvertBCDtoStr(data[p_n + i++]) + "." + ConvertBCDtoStr(data[p_n + i++]) +
                                                    ".&&" + ConvertBCDtoStr(data[p_n + i++]) + " " +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]) + ":" +
                                                    ConvertBCDtoStr(data[p_n + i++]);
                                                try
                                                {
                                                    // The year is extracted and given its century
                                                    // exactly as in the 0x16 case.
                                                    string year = date.Substring(date.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int d = -1;
                                                    if (int.TryParse(year, out d))
                                                    {
                                                        if (d < 90)
                                                            date = date.Replace("&&", "20");

                                                    }
                                                    date = date.Replace("&&", "");
                                                    // ru-RU parsing keeps the day-before-month order
                                                    // independent of the server culture.
                                                    TerminalPaket.Time = DateTime.Parse(date,
                                           System.Globalization.CultureInfo.CreateSpecificCulture("ru-RU"));

                                                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                                                }
                                                catch
                                                {
                                                    // A failed parse switches the source to server time
                                                    // and lowers the result.
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    res = false;
                                                }
                                            }; break;
                                    }

                                    // Entries whose high nibble is 2 to 7 are decoded here. Their
                                    // low nibble is either the value itself or a count of
                                    // little-endian bytes that follow.
                                    switch (param)
                                    {
                                        // The flag value sits in the low nibble of the single
                                        // entry byte, so this entry is exactly one byte long.
                                        case 0x2:
                                            {
                                                TerminalPaket.TerminalInfo.CaseOpen = (data[p_n + i] & 0xF);
                                                i++;
                                            }; break;
                                        // The low nibble, from 1 to 4, gives how many
                                        // little-endian bytes follow; for example, 0x32 0x34 0x12
                                        // gives 0x34 + 0x12*256 = 4660. Any other count consumes
                                        // only the code byte.
                                        case 0x3:
                                            {
                                                // The code byte is consumed here, so the reads below
                                                // start on the first value byte.
                                                byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                                if (size_ex == 1)
                                                {
                                                    TerminalPaket.TerminalInfo.State = data[p_n + i++];
                                                }
                                                if (size_ex == 0x2)
                                                {
                                                    TerminalPaket.TerminalInfo.State = data[p_n + i++] +
                                                        data[p_n + i++] * 256;
                                                }
                                                if (size_ex == 0x3)
                                                {
                                                    TerminalPaket.TerminalInfo.State = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256;
                                                }
                                                if (size_ex == 0x4)
                                                {
                                                    TerminalPaket.TerminalInfo.State = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256 + data[p_n + i++] * 256 * 256 * 256;
                                                }
                                            }; break;
                                        // The action number uses the same one-to-four-byte
                                        // little-endian layout as the state.
                                        case 0x4:
                                            {
                                                byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                                if (size_ex == 1)
                                                {
                                                    TerminalPaket.TerminalInfo.ActionNumber = data[p_n + i++];
                                                }
                                                if (size_ex == 0x2)
                                                {
                                                    TerminalPaket.TerminalInfo.ActionNumber = data[p_n + i++] +
                                                        data[p_n + i++] * 256;
                                                }
                                                if (size_ex == 0x3)
                                                {
                                                    TerminalPaket.TerminalInfo.ActionNumber = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256;
                                                }
                                                if (size_ex == 0x4)
                                                {
                                                    TerminalPaket.TerminalInfo.ActionNumber = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256 + data[p_n + i++] * 256 * 256 * 256;
                                                }
                                            }; break;
                                        // Only size 2 is decoded: the first byte is the integer
                                        // part and the second the hundredths, both read through
                                        // the helper's text, e.g. "12" and "45" give 12.45. Other
                                        // sizes consume just the code byte, so any bytes that
                                        // follow are read as new entries.
                                        case 0x5:
                                            {
                                                byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                                if (size_ex == 0x2)
                                                {
                                                    // int.Parse throws on text that is not a number,
                                                    // which ends the parse through the outer catch.
                                                    TerminalPaket.TerminalInfo.IntPower = int.Parse(ConvertBCDtoStr(data[p_n + i++]));
                                                    TerminalPaket.TerminalInfo.IntPower += double.Parse(ConvertBCDtoStr(data[p_n + i++])) / 100;
                                                }

                                            }; break;
                                        // The external supply uses the same two-byte
                                        // integer-plus-hundredths layout as the internal one.
                                        case 0x6:
                                            {
                                                byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                                if (size_ex == 0x2)
                                                {
                                                    TerminalPaket.TerminalInfo.ExtPower = int.Parse(ConvertBCDtoStr(data[p_n + i++]));
                                                    TerminalPaket.TerminalInfo.ExtPower += double.Parse(ConvertBCDtoStr(data[p_n + i++])) / 100;
                                                }
                                            }; break;
                                        // The restart count uses the same one-to-four-byte
                                        // little-endian layout as the state.
                                        case 0x7:
                                            {
                                                byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                                if (size_ex == 1)
                                                {
                                                    TerminalPaket.TerminalInfo.RestartCount = data[p_n + i++];
                                                }
                                                if (size_ex == 0x2)
                                                {
                                                    TerminalPaket.TerminalInfo.RestartCount = data[p_n + i++] +
                                                        data[p_n + i++] * 256;
                                                }
                                                if (size_ex == 0x3)
                                                {
                                                    TerminalPaket.TerminalInfo.RestartCount = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256;
                                                }
                                                if (size_ex == 0x4)
                                                {
                                                    TerminalPaket.TerminalInfo.RestartCount = data[p_n + i++] +
                                                        data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256 + data[p_n + i++] * 256 * 256 * 256;
                                                }
                                                // Restarted is only ever set to true here, never
                                                // cleared, so it reflects any positive count seen in
                                                // the packet.
                                                if (TerminalPaket.TerminalInfo.RestartCount > 0)
                                                    TerminalPaket.TerminalInfo.Restarted = true;
                                            }; break;
                                    }

                                    // An entry that neither switch consumed would leave i
                                    // unchanged and loop forever, so the whole parse stops with
                                    // false.
                                    if (exB_n == i) return false;
                                }
                                // Entries that run past the declared length lower the result. The
                                // cursor still advances by the declared length, so the next block
                                // is looked for where the length byte says.
                                if (exB_size < i) res = false;
                                p_n += exB_size;
                            }; break;
                        //EX_GPS
                        case 0x2f:
                            {
                                // A fresh GPS_Data is created for each 0x2F block, so a second GPS
                                // block in a packet replaces the first.
                                TerminalPaket.GPSData = new GPS_Data();
                                // gps_time is preset only if a GPS-sourced 0xA6 entry was seen,
                                // which requires the 0x1F block to come before this one.
                                if (TerminalPaket.TimeSource == Time_Source.TS_GPS) TerminalPaket.GPSData.gps_time = true;
                                p_n++;
                                int exB_size = data[p_n++];
                                int i = 0;
                                // Entries are decoded one after another by offset i, using the
                                // same high-nibble selection as in the 0x1F block.
                                while (i < exB_size)
                                {
                                    int exB_n = i;
                                    byte param = (byte)((data[p_n + i] & 0xF0) >> 4);
                                    // High nibble 1 is a time entry. A low nibble of 6 means six
                                    // date bytes, and 4 means little-endian seconds since 1970.
                                    if (param == 0x1)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x6)
                                        {
                                            // No century marker is used here, so the year text is
                                            // taken exactly as the helper returns it.
                                            string date = ConvertBCDtoStr(data[p_n + i++]) + "." + ConvertBCDtoStr(data[p_n + i++]) +
                               "." + ConvertBCDtoStr(data[p_n + i++]) + " " +
                               ConvertBCDtoStr(data[p_n + i++]) + ":" +
                               ConvertBCDtoStr(data[p_n + i++]) + ":" +
                               ConvertBCDtoStr(data[p_n + i++]);
                                            try
                                            {
                                                // Parse is called without a culture, so the server's
                                                // current culture decides the day and month order
                                                // and the century of a short year.
                                                TerminalPaket.Time = DateTime.Parse(date);
                                                TerminalPaket.GPSData.gps_time = true;
                                                TerminalPaket.TimeSource = Time_Source.TS_GPS;
                                            }
                                            catch
                                            {
                                                // On failure the server's UTC time is used, gps_time
                                                // is cleared and the result drops.
                                                TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                TerminalPaket.GPSData.gps_time = false;
                                                TerminalPaket.TimeSource = Time_Source.TS_server;
                                                res = false;
                                            }

                                        }
                                        if (size_ex == 0x4)
                                        {
                                            // This uses the same four-byte little-endian seconds
                                            // as code 0x0E in the terminal block.
                                            long unixTimestamp = (long)(data[p_n + i++] + data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256) + (long)(data[p_n + i++] * 256 * 256 * 256);
                                            DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0);
                                            TerminalPaket.Time = dt.AddSeconds(unixTimestamp);
                                            TerminalPaket.GPSData.gps_time = true;
                                            TerminalPaket.TimeSource = Time_Source.TS_GPS;
                                        }
                                    }
                                    // The GPS state is carried in the low nibble of a one-byte
                                    // entry. Values above 3 consume the byte but leave State
                                    // unchanged.
                                    if (param == 0x2)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x0) TerminalPaket.GPSData.State = GPSstate.GPS_off;
                                        if (size_ex == 0x1) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                                        if (size_ex == 0x2) TerminalPaket.GPSData.State = GPSstate.GPS_init;
                                        if (size_ex == 0x3) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                                    }
                                    // The data source is carried in the low nibble of a one-byte
                                    // entry. Values above 2 consume the byte but leave Source
                                    // unchanged.
                                    if (param == 0x3) // источник данных 
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x0) TerminalPaket.GPSData.Source = GPSsource.GPS;
                                        if (size_ex == 0x1) TerminalPaket.GPSData.Source = GPSsource.GLONASS;
                                        if (size_ex == 0x2) TerminalPaket.GPSData.Source = GPSsource.GPS_GLONASS;
                                    }

                                    // The coordinate entry's low nibble picks one of two layouts:
                                    // 1 for decimal-digit degrees and minutes, 2 for binary
                                    // floats.
                                    if (param == 0x4)// coords
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);

                                        if (size_ex == 0x1)
                                        {
                                            int sign = 1;
                                            // The latitude sign is taken from the high nibble of a
                                            // separate first byte, and the whole byte is consumed;
                                            // 0x1 there makes the latitude negative.
                                            if ((data[p_n + i++] & 0xF0) == 0x10) sign = -1;

                                            double latitude = 0.0;

                                            // The next byte gives the whole degrees of latitude.
                                            latitude = double.Parse(ConvertBCDtoStr(data[p_n + i++]));
                                            // Minutes are written as one byte before the separator
                                            // and two after. For example, "45", then the
                                            // separator, then "12" and "34" give 45.1234 minutes;
                                            // divided by 60 that is 0.752057, so 55 degrees
                                            // becomes 55.752057.
                                            string bcdText = ConvertBCDtoStr(data[p_n + i++]);
                                            // The separator comes from the current culture, and
                                            // double.Parse below also uses the current culture, so
                                            // the inserted mark is read as the decimal point.
                                            bcdText += CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            latitude += double.Parse(bcdText) / 60;
                                            TerminalPaket.GPSData.Latitude = latitude * sign;

                                            sign = 1;
                                            // The longitude sign comes from the high nibble of its
                                            // first byte. Unlike the latitude, that byte is not
                                            // consumed here, because its low nibble carries the
                                            // first degree digit.
                                            if ((data[p_n + i] & 0xF0) == 0x10) sign = -1;
                                            // The low nibble plus the next byte make up to three
                                            // degree digits. If the helper gives two digits per
                                            // byte, 0x01 and 0x37 give "0137", i.e. 137 degrees.
                                            bcdText = ConvertBCDtoStr((byte)(data[p_n + i++] & 0xF));
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            double longitude = double.Parse(bcdText);

                                            // Longitude minutes use the same one-byte-before,
                                            // two-bytes-after layout as latitude.
                                            bcdText = ConvertBCDtoStr(data[p_n + i++]);
                                            bcdText += CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            longitude += double.Parse(bcdText) / 60;
                                            TerminalPaket.GPSData.Longitude = longitude * sign;

                                            // Speed is four decimal digits with one implied
                                            // decimal place, e.g. "1234" gives 123.4.
                                            bcdText = ConvertBCDtoStr(data[p_n + i++]);
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            TerminalPaket.GPSData.Speed = double.Parse(bcdText) / 10;

                                            // Direction uses the same four-digit, one-decimal
                                            // layout as speed.
                                            bcdText = ConvertBCDtoStr(data[p_n + i++]);
                                            bcdText += ConvertBCDtoStr(data[p_n + i++]);
                                            TerminalPaket.GPSData.Direction = double.Parse(bcdText) / 10;

                                            // Altitude is a big-endian 16-bit value offset by
                                            // 1000, e.g. 0x04 0x4C = 1100 gives 100 and 0x00 0x00
                                            // gives -1000.
                                            TerminalPaket.GPSData.Altitude = data[p_n + i++] * 256
                                                + data[p_n + i++] - 1000;
                                        }

                                        // Layout 2 holds two four-byte floats followed by three
                                        // 16-bit values, all in the byte order BitConverter uses
                                        // on this machine.
                                        if (size_ex == 0x2)
                                        {
                                            byte[] buf = new byte[4];
                                            buf[0] = data[p_n + i++];
                                            buf[1] = data[p_n + i++];
                                            buf[2] = data[p_n + i++];
                                            buf[3] = data[p_n + i++];

                                            // The float holds degrees*100 plus minutes, e.g.
                                            // 5545.12 gives d = 55, minutes 45.12 and 55 +
                                            // 45.12/60 = 55.752. A negative value keeps its sign,
                                            // because the truncated degrees and the remainder are
                                            // both negative.
                                            float coordf = BitConverter.ToSingle(buf, 0);
                                            int d = (int)(coordf / 100);
                                            coordf = (float)(coordf - d * 100);
                                            TerminalPaket.GPSData.Latitude = d + coordf / 60;

                                            buf = new byte[4];
                                            buf[0] = data[p_n + i++];
                                            buf[1] = data[p_n + i++];
                                            buf[2] = data[p_n + i++];
                                            buf[3] = data[p_n + i++];

                                            // Longitude is split into degrees and minutes the same
                                            // way as latitude.
                                            coordf = BitConverter.ToSingle(buf, 0);
                                            d = (int)(coordf / 100);
                                            coordf = (float)(coordf - d * 100);
                                            TerminalPaket.GPSData.Longitude = d + coordf / 60;
                                            // Speed and direction are read as unsigned 16-bit and
                                            // altitude as signed 16-bit, none of them scaled.
                                            TerminalPaket.GPSData.Speed = BitConverter.ToUInt16(new byte[] {data[p_n + i++],data[p_n + i++]},0);
                                            TerminalPaket.GPSData.Direction = BitConverter.ToUInt16(new byte[] { data[p_n + i++], data[p_n + i++] }, 0);
                                            TerminalPaket.GPSData.Altitude = BitConverter.ToInt16(new byte[] {data[p_n + i++], data[p_n + i++] }, 0);
                                        }
                                    }
                                    // A low nibble of 1 means one byte divided by 10. A low nibble
                                    // of 2 means a big-endian 16-bit value divided by 10, e.g.
                                    // 0x01 0x2C = 300 gives 30.0.
                                    if (param == 0xA) //MDOP 
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x1)
                                        {
                                            TerminalPaket.GPSData.MDOP = data[p_n + i++] / 10d;
                                        }

                                        if (size_ex == 0x2)
                                        {
                                            TerminalPaket.GPSData.MDOP = (data[p_n + i++] * 256 + data[p_n + i++]) / 10d;
                                        }
                                    }
                                    // High nibble C or D means the top three bits are 110, so
                                    // masking with 0x1F keeps the other five bits: a count from 0
                                    // to 31 packed into one byte.
                                    if (param == 0xC || param == 0xD) //visible satellites
                                    {
                                        TerminalPaket.GPSData.VisibleSatellites = (byte)(data[p_n + i++] & 0x1f);
                                    }
                                    // The same packing as above, with top bits 111 for high nibble
                                    // E or F.
                                    if (param == 0xE || param == 0xF) // tracked
                                    {
                                        TerminalPaket.GPSData.TrackedSatellites = (byte)(data[p_n + i++] & 0x1f);
                                    }

                                    // Parameters this block does not handle consume nothing, so
                                    // they stop the whole parse with false.
                                    if (exB_n == i) return false;
                                }
                                // As in the 0x1F block, an overrun lowers the result but the
                                // cursor moves by the declared length.
                                if (exB_size < i) res = false;
                                p_n += exB_size;
                            }; break;
                        //GSM
                        case 0x3F:
                            {
                                // A fresh GSM_Data is created for each 0x3F block, and entries are
                                // read with the same offset scheme as the other blocks.
                                TerminalPaket.GSMData = new GSM_Data();
                                p_n++;
                                int size_g = data[p_n++];
                                int i = 0;
                                while (i < size_g)
                                {
                                    int exB_n = i;
                                    byte param = (byte)((data[p_n + i] & 0xF0) >> 4);
                                    // The GSM status is the low nibble of a one-byte entry. Values
                                    // above 5 consume the byte but leave State unchanged.
                                    if (param == 0x1)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x0)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                                        if (size_ex == 0x1)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_none;
                                        if (size_ex == 0x2)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_voice;
                                        if (size_ex == 0x3)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_CSD;
                                        if (size_ex == 0x4)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                                        if (size_ex == 0x5)
                                            TerminalPaket.GSMData.State = GSMstate.GSM_wait;

                                    }

                                    // The error count uses the one-to-four-byte little-endian
                                    // layout also used for the terminal state.
                                    if (param == 0x2)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x1)
                                        {
                                            TerminalPaket.GSMData.Errors = data[p_n + i++];
                                        }
                                        if (size_ex == 0x2)
                                        {
                                            TerminalPaket.GSMData.Errors = data[p_n + i++] +
                                                data[p_n + i++] * 256;
                                        }
                                        if (size_ex == 0x3)
                                        {
                                            TerminalPaket.GSMData.Errors = data[p_n + i++] +
                                                data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256;
                                        }
                                        if (size_ex == 0x4)
                                        {
                                            TerminalPaket.GSMData.Errors = data[p_n + i++] +
                                                data[p_n + i++] * 256 + data[p_n + i++] * 256 * 256 + data[p_n + i++] * 256 * 256 * 256;
                                        }
                                    }

                                    // The five-bit signal level from 0 to 31 is scaled to a
                                    // percentage: 31 gives 100 and 16 gives about 51.6.
                                    if (param == 0xC || param == 0xD)
                                    {
                                        TerminalPaket.GSMData._GSMStrength = (data[p_n + i++] & 0x1F) * 100d / 31;
                                    }

                                    // An unhandled parameter consumes nothing and stops the whole
                                    // parse with false.
                                    if (exB_n == i) return false;
                                }
                                // An overrun lowers the result, and the cursor moves by the
                                // declared length.
                                if (size_g < i) res = false;
                                p_n += size_g;
                            }; break;
                        case 0x4F:
                            {
                                // A fresh IO_Data is created for each 0x4F block. Inputs and
                                // Outputs receive one entry per set bit.
                                TerminalPaket.IOData = new IO_Data();
                                p_n++;
                                int size_IO = data[p_n++];
                                int i = 0;
                                while (i < size_IO)
                                {
                                    int exB_n = i;

                                    byte param = (byte)((data[p_n + i] & 0xF0) >> 4);
                                    // Digital inputs: the low nibble gives 1 to 4 bytes of bit
                                    // mask, and the first byte holds the lowest-numbered inputs.
                                    if (param == 0x1)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x1)
                                        {
                                            string res_str = "";
                                            // The byte is turned into binary text, padded to eight
                                            // characters with the most significant bit first.
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }

                                            // Index 7 is the least significant bit and becomes
                                            // input 1, e.g. 0x05 = "00000101" gives inputs 1 and
                                            // 3. Only set bits are added, always with state true,
                                            // in ascending input order.
                                            for (int n = 7; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(8 - n, true);
                                                    TerminalPaket.IOData.Inputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x2)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The second byte's bits are put in front, so the
                                            // first byte keeps the last eight positions; input 9
                                            // is the least significant bit of the second byte.
                                            res_str = byteBits + res_str;
                                            // Walking from index 15 down gives input numbers 1 to
                                            // 16 in ascending order.
                                            for (int n = 15; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(16 - n, true);
                                                    TerminalPaket.IOData.Inputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x3)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The second byte is put in front of the first.
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The third byte is put in front again, so its bits
                                            // become inputs 17 to 24.
                                            res_str = byteBits + res_str;
                                            // Index 23 down to 0 maps to inputs 1 to 24.
                                            for (int n = 23; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(24 - n, true);
                                                    TerminalPaket.IOData.Inputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x4)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // After four bytes the text is 32 characters long,
                                            // with the first byte at the end.
                                            res_str = byteBits + res_str;
                                            // Index 31 down to 0 maps to inputs 1 to 32.
                                            for (int n = 31; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(32 - n, true);
                                                    TerminalPaket.IOData.Inputs.Add(u);
                                                }

                                            }
                                        }

                                    }

                                    // Digital outputs use exactly the same bit-mask layout as the
                                    // inputs above, filling Outputs instead.
                                    if (param == 0x2)
                                    {
                                        byte size_ex = (byte)(data[p_n + i++] & 0xF);
                                        if (size_ex == 0x1)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }

                                            // Index 7 is the least significant bit and becomes
                                            // output 1.
                                            for (int n = 7; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(8 - n, true);
                                                    TerminalPaket.IOData.Outputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x2)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The second byte is put in front, giving outputs 9 to
                                            // 16.
                                            res_str = byteBits + res_str;
                                            for (int n = 15; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(16 - n, true);
                                                    TerminalPaket.IOData.Outputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x3)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The third byte is put in front, giving outputs 17 to
                                            // 24.
                                            res_str = byteBits + res_str;
                                            for (int n = 23; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(24 - n, true);
                                                    TerminalPaket.IOData.Outputs.Add(u);
                                                }

                                            }
                                        }
                                        if (size_ex == 0x4)
                                        {
                                            string res_str = "";
                                            res_str = Convert.ToString(data[p_n + i++], 2);
                                            while (res_str.Length < 8)
                                            {
                                                res_str = "0" + res_str;
                                            }
                                            string byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            res_str = byteBits + res_str;
                                            byteBits = "";
                                            byteBits = Convert.ToString(data[p_n + i++], 2);
                                            while (byteBits.Length < 8)
                                            {
                                                byteBits = "0" + byteBits;
                                            }
                                            // The fourth byte is put in front, giving outputs 25
                                            // to 32.
                                            res_str = byteBits + res_str;
                                            for (int n = 31; n >= 0; n--)
                                            {
                                                if (res_str[n] == '1')
                                                {
                                                    DigitUnitsData u = new DigitUnitsData(32 - n, true);
                                                    TerminalPaket.IOData.Outputs.Add(u);
                                                }

                                            }
                                        }
                                    }
                                    //AIN
                                    if (param == 0xC || param == 0xD)
                                    {
                                        // The analog port number is the low five bits of the code
                                        // byte, whose top three bits are 110 for high nibble C or
                                        // D.
                                        byte port_id = (byte)(data[p_n + i++] & 0x1F);
                                        // The value is four decimal digits with two implied
                                        // decimal places, e.g. "1234" gives 12.34.
                                        string str = ConvertBCDtoStr(data[p_n + i++]) + ConvertBCDtoStr(data[p_n + i++]);
                                        double value = double.Parse(str) / 100;
                                        AnalogUnitsData u = new AnalogUnitsData(port_id, value);
                                        TerminalPaket.IOData.AnalogInputs.Add(u);
                                    }
                                    // An unhandled parameter consumes nothing and stops the whole
                                    // parse with false.
                                    if (exB_n == i) return false;
                                }
                                // An overrun lowers the result, and the cursor moves by the
                                // declared length.
                                if (size_IO < i) res = false;
                                p_n += size_IO;
                            }; break;
                        // Tag 0x5F holds extended sensor entries. Each decoded one is added to
                        // TerminalPaket.ExtendedData.
                        case 0x5F:
                            {
                                TerminalPaket.ExtendedData = new Extended_Data();
                                p_n++;
                                // ex_bloks_offset plays the role that i plays in the other blocks:
                                // an offset from the first entry byte.
                                int ex_bloks_size = data[p_n++];
                                int ex_bloks_offset = 0;
                                TerminalPaket.ExtendedData = new Extended_Data();
                                while (ex_bloks_offset < ex_bloks_size)
                                {
                                    // st marks the entry start for the no-progress check.
                                    int st = ex_bloks_offset;
                                    byte param = (byte)((data[p_n + ex_bloks_offset] & 0xF0) >> 4);

                                    if (param == 0x1)
                                    {
                                        // With high nibble 1, a low nibble of 0 to 9 is a counter
                                        // id and 0xA is an RFID. Values 0xB to 0xF consume only
                                        // this byte.
                                        byte ext_blok_size_short = (byte)(data[p_n + ex_bloks_offset++] & 0xF);
                                        if (ext_blok_size_short < 10)
                                        {
                                            // A length byte is followed by that many little-endian
                                            // bytes; e.g. 2, 0x10, 0x27 gives 16 + 39*256 = 10000.
                                            int ex_size = data[p_n + ex_bloks_offset++];
                                            long count = 0;
                                            for (int ii = 0; ii < ex_size; ii++)
                                            {
                                                // Math.Pow works in double, and the product is cast
                                                // back to long for each byte.
                                                count += (long)(Math.Pow(256, ii) * data[p_n + ex_bloks_offset++]);
                                            }
                                            Extends_Counter t = new Extends_Counter();
                                            t.Extend_Type = ExtendType.ET_Counter;
                                            t.CounterId = ext_blok_size_short;
                                            t.Value = count;

                                            TerminalPaket.ExtendedData.Add(t);
                                        }
                                        if (ext_blok_size_short == 0xA)
                                        {
                                            // The RFID value is read with the same length-prefixed
                                            // little-endian layout as a counter.
                                            int ex_size = data[p_n + ex_bloks_offset++];
                                            long count = 0;
                                            for (int ii = 0; ii < ex_size; ii++)
                                            {
                                                count += (long)(Math.Pow(256, ii) * data[p_n + ex_bloks_offset++]);
                                            }
                                            Extends_RFID1 t = new Extends_RFID1();
                                            t.Extend_Type = ExtendType.ET_RFID1;
                                            t.RFID = count;

                                            TerminalPaket.ExtendedData.Add(t);
                                        }
                                    }
                                    // With high nibble 2, the low nibble is a subtype and the next
                                    // byte a size. Subtype 1 is CAN with a fixed layout, and any
                                    // other subtype is skipped using the size byte.
                                    if (param == 0x2)
                                    {
                                        byte ext_blok_size_short = (byte)(data[p_n + ex_bloks_offset++] & 0xF);
                                        int blok_size = data[p_n + ex_bloks_offset++];
                                        if (ext_blok_size_short == 0x1)
                                        {
                                            // The CAN branch reads a fixed 28 bytes after the size
                                            // byte: speed, gas, fuel counter, tank, RPM, axle
                                            // load, engine hours, mileage and temperature.
                                            Extends_CAN t = new Extends_CAN();
                                            t.Extend_Type = ExtendType.ET_CAN;
                                            t.Speed = data[p_n + ex_bloks_offset++];
                                            t.Gas = data[p_n + ex_bloks_offset++];
                                            // Six bytes of the helper's text form the fuel
                                            // counter.
                                            string ter = ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]);
                                            // The fuel counter carries one implied decimal place.
                                            t.FuelCounter = double.Parse(ter) / 10;
                                            t.FuelTank = data[p_n + ex_bloks_offset++];
                                            ter = ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                               ConvertBCDtoStr(data[p_n + ex_bloks_offset++]);
                                            // RPM is two bytes of decimal digits, e.g. "1500"
                                            // gives 1500.
                                            t.RPM = int.Parse(ter);
                                            // A non-zero axle byte holds the axle number in its
                                            // high nibble and the overlap count in its low nibble.
                                            // A big-endian three-byte weight with one decimal
                                            // place follows, e.g. 0x00 0x27 0x10 = 10000 gives
                                            // 1000.0.
                                            if (data[p_n + ex_bloks_offset] != 0)
                                            {
                                                CAN_NagruzkaOsi n = new CAN_NagruzkaOsi();
                                                n.AxisNumb = (data[p_n + ex_bloks_offset] & 0xF0) >> 4;
                                                n.OverlapCount = (data[p_n + ex_bloks_offset++] & 0x0F);
                                                n.Weight =
                                                    ((data[p_n + ex_bloks_offset++] * 256 * 256) +
                                                    (data[p_n + ex_bloks_offset++] * 256) +
                                                    (data[p_n + ex_bloks_offset++])) / 10d;
                                                t.NagruzkaOsi = n;
                                            }
                                            else
                                            {
                                                // With no axle data, the zero byte and the three
                                                // weight bytes are skipped so the fields after them
                                                // stay aligned.
                                                ex_bloks_offset++;
                                                ex_bloks_offset++;
                                                ex_bloks_offset++;
                                                ex_bloks_offset++;
                                            }
                                            ter = ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]);
                                            // Engine hours are six bytes of digits with two
                                            // implied decimal places.
                                            t.MotoHoursCounter = double.Parse(ter) / 100;

                                            ter = ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]) +
                                                ConvertBCDtoStr(data[p_n + ex_bloks_offset++]);
                                            // Mileage uses the same six-byte, two-decimal layout.
                                            t.Probeg = double.Parse(ter) / 100;

                                            // Temperature is stored with an offset of 40: a raw 0
                                            // gives -40 and 65 gives 25.
                                            t.Temp = data[p_n + ex_bloks_offset++] - 40;
                                            TerminalPaket.ExtendedData.Add(t);
                                        }
                                        else
                                        {
                                            // An unknown subtype is skipped using its size byte,
                                            // so later entries stay readable.
                                            ex_bloks_offset += blok_size;
                                        }
                                    }
                                    // With high nibble 3 and low nibble 5, a level sensor entry
                                    // follows: a temperature byte, a little-endian value and a
                                    // little-endian frequency. Other low nibbles consume only the
                                    // code byte.
                                    if (param == 3)
                                    {
                                        byte ext_blok_size_short = (byte)(data[p_n + ex_bloks_offset++] & 0xF);
                                        if (ext_blok_size_short == 0x5)
                                        {
                                            Extends_DUTstrelaD232 t = new Extends_DUTstrelaD232();
                                            t.Extend_Type = ExtendType.ET_DUTstrelaD232;
                                            t.Temp = data[p_n + ex_bloks_offset++];
                                            // Little-endian 16-bit, e.g. 0x10 0x27 gives 10000.
                                            t.Value = data[p_n + ex_bloks_offset++] + data[p_n + ex_bloks_offset++] * 256;
                                            t.Freq = data[p_n + ex_bloks_offset++] + data[p_n + ex_bloks_offset++] * 256;
                                            TerminalPaket.ExtendedData.Add(t);
                                        }

                                    }
                                    // With high nibble 4, the low nibble is the sensor id and a
                                    // little-endian 16-bit value follows. Temperature and
                                    // frequency are set to zero.
                                    if (param == 4)
                                    {
                                        byte ext_blok_size_short = (byte)(data[p_n + ex_bloks_offset++] & 0xF);

                                        Extends_DUTstrelaD232 t = new Extends_DUTstrelaD232();
                                        t.Extend_Type = ExtendType.ET_DUTstrelaD232;
                                        t.DUTId = ext_blok_size_short;
                                        t.Temp = 0;
                                        t.Value = data[p_n + ex_bloks_offset++] + data[p_n + ex_bloks_offset++] * 256;
                                        t.Freq = 0;
                                        TerminalPaket.ExtendedData.Add(t);
                                    }
                                    // An entry that consumed nothing stops the whole parse with
                                    // false.
                                    if (st == ex_bloks_offset) return false;
                                }
                                // An extended block that produced no entries leaves ExtendedData
                                // null rather than an empty collection.
                                if (TerminalPaket.ExtendedData != null)
                                {
                                    if (TerminalPaket.ExtendedData.list.Count == 0) TerminalPaket.ExtendedData = null;
                                }

                                // An overrun lowers the result, and the cursor moves by the
                                // declared length.
                                if (ex_bloks_size < ex_bloks_offset) res = false;
                                p_n += ex_bloks_size;
                            }; break;
                    }
                    // An unknown tag leaves p_n unchanged. Parsing ends there with the current
                    // result, and any trailing bytes are ignored.
                    if (exB_st == p_n) return res;
                }
            }
            catch (Exception Er)
            {
                // Any exception lowers the result. Fields decoded before it stay in TerminalPaket.
                res = false;
                // The caught exception is passed to goErrorEvent, and then the method returns
                // normally.
                goErrorEvent(Er);
            }
            // Reached when the cursor reaches the declared size or after a caught exception.
            return res;
        }
    }
}
