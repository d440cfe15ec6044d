/*
 * Serialises a Terminal_Paket into a V3.1 binary packet, returning it through an out array and
 * reporting success as a bool. The packet is a fixed header followed by up to five groups in a
 * fixed order: terminal info (always written), then GPS, GSM, I/O and extended data, each only
 * when its part of the packet is non-null. Each group starts with a tag byte and a one-byte length
 * that is reserved first and backfilled once the group's items are written. Within a group, an
 * item appears only when its value is non-default, so absent or zero data takes no space. The
 * total length is patched into the header last, and any exception yields an empty array.
 */
using System;
namespace LanviNo
{
    public partial class LanviNo
    {
        /// <summary>
        /// Builds the whole packet in one pass over a scratch buffer, using packetpos as the write
        /// cursor and pacline as the byte count of the current group. The helpers V3_GetProtocol,
        /// V3_GetIMEI, V3_1_GetTimeTI and ConvertStrtoBCD supply the protocol byte, identifier
        /// bytes, time bytes and packed decimal bytes. Returns true with the exact-length packet,
        /// or false with an empty array if anything throws.
        /// </summary>
        public bool ConvertToV3_1(Terminal_Paket TerminalPaket, out byte[] data)
        {
            // Stays true unless the catch block runs, so success here means only that no exception
            // occurred while encoding.
            bool returnval = true;
            try
            {
                // The fixed 1024-byte scratch buffer bounds the packet size: writing past it
                // throws IndexOutOfRangeException, which the catch turns into a false result. The
                // bit-packing code further down ORs bits into bytes it has not yet written, so it
                // relies on new arrays starting zeroed.
                byte[] _data = new byte[1024];
                int packetpos = 0;
                // Header layout: marker byte, the value 2, a protocol byte, then two length bytes
                // that stay zero until the packet is finished.
                _data[packetpos++] = 0xDA;
                _data[packetpos++] = 2;
                _data[packetpos++] = V3_GetProtocol(TerminalPaket.ProtocolType);
                // Bytes 3 and 4 are placeholders for the total packet length, which is written at
                // the end once packetpos is known.
                _data[packetpos++] = 0;
                _data[packetpos++] = 0;
                // V3_GetIMEI writes its bytes at packetpos and returns the next free position, so
                // its width is decided there and not here.
                packetpos = V3_GetIMEI(TerminalPaket, ref _data, packetpos);
                // Starts the terminal-info group. Each group tag is followed by one length byte
                // counting only the bytes after it.
                _data[packetpos++] = 0x1F;
                byte pacline = 0;
                // Remembers where the length byte sits and skips over it. Its value is written
                // once every item in the group has been counted in pacline.
                int posline = packetpos;
                packetpos++;
                // This call does not return a position, so the cursor is moved by hand. The code
                // assumes V3_1_GetTimeTI fills exactly five bytes; changing that helper means
                // changing both increments below.
                V3_1_GetTimeTI(TerminalPaket, ref _data, packetpos);
                packetpos += 5;
                pacline += 5;
                // The case-open flag is a single tag byte with no payload, and it is written only
                // when the value equals exactly 1.
                if (TerminalPaket.TerminalInfo.CaseOpen == 1)
                {
                    _data[packetpos++] = 0x21;
                    pacline++;
                }
                // Variable-width integer: the tag's low nibble is the number of payload bytes (1
                // to 4), and the bytes follow least significant first. Example: State 300 is
                // 0x012C, giving 0x32, 0x2C, 0x01 and adding 3 to the group length. Zero and
                // negative values are omitted.
                if (TerminalPaket.TerminalInfo.State > 0)
                {
                    int v = TerminalPaket.TerminalInfo.State;
                    // These four ranges are tested separately but never overlap, so only one
                    // branch runs for any positive value.
                    if (v <= 0xff)
                    {
                        _data[packetpos++] = 0x31;
                        _data[packetpos++] = (byte)v;
                        pacline += 2;
                    }
                    if (v > 0xff && v <= 0xffff)
                    {
                        _data[packetpos++] = 0x32;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        pacline += 3;
                    }
                    if (v > 0xffff && v <= 0xffffff)
                    {
                        _data[packetpos++] = 0x33;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        _data[packetpos++] = (byte)(v >> 16);
                        pacline += 4;
                    }
                    if (v > 0xffffff)
                    {
                        _data[packetpos++] = 0x34;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        _data[packetpos++] = (byte)(v >> 16);
                        _data[packetpos++] = (byte)(v >> 24);
                        pacline += 5;
                    }
                }
                // Same little-endian variable-width scheme as State, using tags 0x41 to 0x44.
                if (TerminalPaket.TerminalInfo.ActionNumber > 0)
                {
                    int v = TerminalPaket.TerminalInfo.ActionNumber;
                    if (v <= 0xff)
                    {
                        _data[packetpos++] = 0x41;
                        _data[packetpos++] = (byte)v;
                        pacline += 2;
                    }
                    if (v > 0xff && v <= 0xffff)
                    {
                        _data[packetpos++] = 0x42;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        pacline += 3;
                    }
                    if (v > 0xffff && v <= 0xffffff)
                    {
                        _data[packetpos++] = 0x43;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        _data[packetpos++] = (byte)(v >> 16);
                        pacline += 4;
                    }
                    if (v > 0xffffff)
                    {
                        _data[packetpos++] = 0x44;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        _data[packetpos++] = (byte)(v >> 16);
                        _data[packetpos++] = (byte)(v >> 24);
                        pacline += 5;
                    }
                }
                // Voltage is sent as four decimal digits in hundredths, packed two digits per
                // byte. Example: 12.34 becomes 1234, split into "12" and "34", and each pair is
                // given to ConvertStrtoBCD.
                if (TerminalPaket.TerminalInfo.IntPower > 0)
                {
                    double v = TerminalPaket.TerminalInfo.IntPower * 100;
                    v = Math.Round(v);
                    // Capping at 9999 keeps the string at four digits, so the two fixed Substring
                    // calls always cover it. Left-padding with zeros makes 5.1 (510) into "0510".
                    if (v > 9999) v = 9999;
                    string sv = v.ToString();
                    while (sv.Length < 4) sv = "0" + sv;
                    _data[packetpos++] = 0x52;
                    _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                    _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                    pacline += 3;
                }
                // External voltage uses the same hundredths BCD encoding as internal voltage,
                // under tag 0x62.
                if (TerminalPaket.TerminalInfo.ExtPower > 0)
                {
                    double v = TerminalPaket.TerminalInfo.ExtPower * 100;
                    v = Math.Round(v);
                    if (v > 9999) v = 9999;
                    string sv = v.ToString();
                    while (sv.Length < 4) sv = "0" + sv;
                    _data[packetpos++] = 0x62;
                    _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                    _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                    pacline += 3;
                }
                // Restart count only has the one- and two-byte forms, with the low byte first. A
                // count above 0xFFFF matches neither branch, so nothing is written for it.
                if (TerminalPaket.TerminalInfo.RestartCount > 0)
                {
                    int v = TerminalPaket.TerminalInfo.RestartCount;
                    if (v <= 0xff)
                    {
                        _data[packetpos++] = 0x71;
                        _data[packetpos++] = (byte)v;
                        pacline += 2;
                    }
                    if (v > 0xff && v <= 0xffff)
                    {
                        _data[packetpos++] = 0x72;
                        _data[packetpos++] = (byte)v;
                        _data[packetpos++] = (byte)(v >> 8);
                        pacline += 3;
                    }
                }
                // Backfills the terminal-info length reserved earlier. pacline is a byte, so a
                // group length above 255 wraps around.
                _data[posline] = pacline;
                // The GPS group reuses pacline and posline. Resetting both here is what stops the
                // terminal-info count from leaking into this group's length byte.
                if (null!=TerminalPaket.GPSData)
                {
                    _data[packetpos++] = 0x2F;
                    pacline=0;
                    posline=packetpos;
                    packetpos++;

                    // The position item (tag 0x42 plus 14 payload bytes) is written only for a
                    // valid fix. The length grows by 15 because the tag is counted too.
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        _data[packetpos++] = 0x42;
                        // Latitude and longitude as signed ddmm.mmmm floats, then speed, direction
                        // and altitude as 16-bit values, all in host byte order as the parser reads
                        // them. Example: 55.75 is sent as 5545.0.
                        double lat = TerminalPaket.GPSData.Latitude, lon = TerminalPaket.GPSData.Longitude;
                        // The cast to int truncates toward zero, so a negative coordinate keeps
                        // its sign in both parts. Example: -55.75 gives -55*100 + (-0.75*60) =
                        // -5545.0.
                        BitConverter.GetBytes((float)((int)lat * 100 + (lat - (int)lat) * 60)).CopyTo(_data, packetpos);
                        BitConverter.GetBytes((float)((int)lon * 100 + (lon - (int)lon) * 60)).CopyTo(_data, packetpos + 4);
                        BitConverter.GetBytes((UInt16)TerminalPaket.GPSData.Speed).CopyTo(_data, packetpos + 8);
                        BitConverter.GetBytes((UInt16)TerminalPaket.GPSData.Direction).CopyTo(_data, packetpos + 10);
                        BitConverter.GetBytes((Int16)TerminalPaket.GPSData.Altitude).CopyTo(_data, packetpos + 12);
                        packetpos += 14;
                        pacline += 15;
                    }
                    // The time item needs both the GPS time flag and a TerminalTime other than
                    // DateTime.MinValue. When both hold, it writes tag 0x16 and six BCD bytes from
                    // TerminalPaket.Time in the order day, month, two-digit year, hour, minute,
                    // second.
                    if (TerminalPaket.GPSData.gps_time)
                    if(TerminalPaket.TerminalInfo.TerminalTime!=DateTime.MinValue)
                    {
                        _data[packetpos++] = 0x16;
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("dd"));
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("MM"));
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("yy"));
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("HH"));
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("mm"));
                        _data[packetpos++] = ConvertStrtoBCD(TerminalPaket.Time.ToString("ss"));
                        pacline += 7;
                    }
                    // The state byte is written only when GPS is not off, so a receiver that is
                    // off adds no state item at all. The codes run 0x21 to 0x23 for invalid, init
                    // and valid.
                    if (TerminalPaket.GPSData.State != GPSstate.GPS_off)
                    {
                        switch (TerminalPaket.GPSData.State)
                        {
                            case GPSstate.GPS_off: _data[packetpos++] = 0x20; pacline++; break;
                            case GPSstate.GPS_invalid: _data[packetpos++] = 0x21; pacline++; break;
                            case GPSstate.GPS_init: _data[packetpos++] = 0x22; pacline++; break;
                            case GPSstate.GPS_valid: _data[packetpos++] = 0x23; pacline++; break;
                        }
                    }
                    // The source byte is omitted for plain GPS. Only GLONASS (0x31) and combined
                    // GPS+GLONASS (0x32) add a byte.
                    if (TerminalPaket.GPSData.Source != GPSsource.GPS)
                    {
                        switch (TerminalPaket.GPSData.Source)
                        {
                            case GPSsource.GPS: _data[packetpos++] = 0x30; pacline++; break;
                            case GPSsource.GLONASS: _data[packetpos++] = 0x31; pacline++; break;
                            case GPSsource.GPS_GLONASS: _data[packetpos++] = 0x32; pacline++; break;
                        }
                    }
                    // Satellite counts share the tag byte. The top three bits mark the item (0xC0
                    // for visible, 0xE0 for tracked) and the low five bits carry the count, capped
                    // at 31. Example: 40 visible satellites is sent as 0xDF.
                    if (TerminalPaket.GPSData.VisibleSatellites > 0)
                    {
                        byte v = TerminalPaket.GPSData.VisibleSatellites;
                        if (v > 0x1f) v = 0x1f;
                        _data[packetpos++] = (byte)(0xC0 + v);
                        pacline++;
                    }
                    if (TerminalPaket.GPSData.TrackedSatellites > 0)
                    {
                        byte v = TerminalPaket.GPSData.TrackedSatellites;
                        if (v > 0x1f) v = 0x1f;
                        _data[packetpos++] = (byte)(0xE0 + v);
                        pacline++;
                    }
                    // MDOP is sent in tenths and truncated, not rounded. Example: 1.57 becomes 15,
                    // giving 0xA1, 0x0F. Values up to 0xFFFF take two bytes with the high byte
                    // first, and anything larger is dropped.
                    if (TerminalPaket.GPSData.MDOP > 0)
                    {
                        int v = (int)(TerminalPaket.GPSData.MDOP * 10);
                        if (v <= 0xff)
                        {
                            _data[packetpos++] = 0xA1;
                            _data[packetpos++] = (byte)v;
                            pacline += 2;
                        }
                        if (v > 0xff && v <= 0xffff)
                        {
                            _data[packetpos++] = 0xA2;
                            _data[packetpos++] = (byte)(v>>8);
                            _data[packetpos++] = (byte)(v);
                            pacline += 3;
                        }
                    }
                    // Closes the GPS group by writing its byte count into the slot reserved after
                    // tag 0x2F.
                    _data[posline] = pacline;
                }
                 // The GSM group follows the same reserve-then-backfill pattern under tag 0x3F,
                 // with pacline and posline reset for it.
                 if (null!=TerminalPaket.GSMData)
                {
                    _data[packetpos++] = 0x3F;
                    pacline=0;
                    posline=packetpos;
                    packetpos++;
                    // An unknown state is left out entirely. The other states map to single bytes
                    // 0x11 to 0x15.
                    if (TerminalPaket.GSMData.State != GSMstate.GSM_unknown)
                    {
                        switch (TerminalPaket.GSMData.State)
                        {
                            case GSMstate.GSM_unknown: _data[packetpos++] = 0x10; pacline++; break;
                            case GSMstate.GSM_none: _data[packetpos++] = 0x11; pacline++; break;
                            case GSMstate.GSM_voice: _data[packetpos++] = 0x12; pacline++; break;
                            case GSMstate.GSM_CSD: _data[packetpos++] = 0x13; pacline++; break;
                            case GSMstate.GSM_GPRS: _data[packetpos++] = 0x14; pacline++; break;
                            case GSMstate.GSM_wait: _data[packetpos++] = 0x15; pacline++; break;
                        }
                    }

                    // The error count uses the tag-nibble width scheme, but here the payload bytes
                    // go most significant first, unlike the terminal-info integers. Example: 300
                    // errors gives 0x22, 0x01, 0x2C.
                    if (TerminalPaket.GSMData.Errors > 0)
                    {
                        int v = TerminalPaket.GSMData.Errors;
                        if (v <= 0xff)
                        {
                            _data[packetpos++] = 0x21;
                            _data[packetpos++] = (byte)v;
                            pacline += 2;
                        }
                        if (v > 0xff && v <= 0xffff)
                        {
                            _data[packetpos++] = 0x22;
                            _data[packetpos++] = (byte)(v >> 8);
                            _data[packetpos++] = (byte)(v);
                            pacline += 3;
                        }
                        if (v > 0xffff && v <= 0xffffff)
                        {
                            _data[packetpos++] = 0x23;
                            _data[packetpos++] = (byte)(v >> 16);
                            _data[packetpos++] = (byte)(v >> 8);
                            _data[packetpos++] = (byte)(v);
                            pacline += 4;
                        }
                        if (v > 0xffffff)
                        {
                            _data[packetpos++] = 0x24;
                            _data[packetpos++] = (byte)(v >> 24);
                            _data[packetpos++] = (byte)(v >> 16);
                            _data[packetpos++] = (byte)(v >> 8);
                            _data[packetpos++] = (byte)(v);
                            pacline += 5;
                        }
                    }
                    // Scales a 0-100 percentage onto a five-bit range and sends it in the low bits
                    // of a 0xC0 tag byte. Example: 50 becomes 15 after truncation, sent as 0xCF.
                    // The cap keeps out-of-range inputs inside five bits.
                    if (TerminalPaket.GSMData.GSMStrength > 0)
                    {
                        double v = TerminalPaket.GSMData._GSMStrength * 31 / 100;
                        byte b = (byte)v;
                        if (b > 0x1f) b = 0x1f;
                        _data[packetpos++] = (byte)(0xC0 + b);
                        pacline++;
                    }
                    // Writes the GSM group length into its reserved slot.
                    _data[posline] = pacline;
                }
                 // The I/O group (tag 0x4F) holds digital inputs, digital outputs and analog
                 // inputs, in that order.
                 if (null!=TerminalPaket.IOData)
                {
                    _data[packetpos++] = 0x4F;
                    pacline=0;
                    posline=packetpos;
                    packetpos++;
                    // The highest UnitId decides how many bitmask bytes follow: ids up to 7 need
                    // one byte, up to 15 two, and so on. If the list is empty, or every id is 0,
                    // no input item is written.
                    int count = 0;
                    foreach (DigitUnitsData DUD in TerminalPaket.IOData.Inputs)
                    {
                        if (DUD.UnitId > count) count = DUD.UnitId;
                    }
                    // The tag's low nibble is the bitmask byte count. pacline grows by that count
                    // plus one for the tag, because the mask bytes themselves are written by the
                    // loop below without being counted.
                    if (count > 0)
                    {
                        if (count <= 7)
                        {
                            _data[packetpos++] = 0x11;
                            pacline += 2;
                        }
                        if (count > 7 && count <= 15)
                        {
                            _data[packetpos++] = 0x12;
                            pacline += 3;
                        }
                        if (count > 15 && count <= 23)
                        {
                            _data[packetpos++] = 0x13;
                            pacline += 4;
                        }
                        if (count > 23)
                        {
                            _data[packetpos++] = 0x14;
                            pacline += 5;
                        }
                        // Packs input j into byte j/8 at bit 7-(j%8), most significant bit first.
                        // Example: with a highest id of 10, input 9 sets 0x40 in the second byte.
                        // The loop includes count itself, and bits are ORed into bytes that start
                        // at zero.
                        for (int j = 0; j <= count; j++)
                        {
                            if (j <= 7)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(j) == true) b = (byte)(1 << (7 - j));
                                _data[packetpos] |= b;
                            }
                            // Moves to the next mask byte only when a byte is full and higher bits
                            // remain. This keeps the last byte open for the single increment after
                            // the loop.
                            if (j == 7 && j < count) packetpos++;
                            if (j > 7 && j <= 15)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(j) == true) b = (byte)(1 << (15 - j));
                                _data[packetpos] |= b;
                            }
                            if (j == 15 && j < count) packetpos++;
                            if (j > 15 && j <= 23)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(j) == true) b = (byte)(1 << (23 - j));
                                _data[packetpos] |= b;
                            }
                            if (j == 23 && j < count) packetpos++;
                            if (j > 23)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitInputValue(j) == true) b = (byte)(1 << (31 - j));
                                _data[packetpos] |= b;
                            }
                        }
                        
                        // Closes the final mask byte. Together with the in-loop steps, this
                        // advances the cursor by exactly the byte count announced in the tag.
                        packetpos++;
                    }
                    // Outputs reuse the bitmask scheme under tags 0x21 to 0x24, sized by their own
                    // highest UnitId.
                    count = 0;
                    foreach (DigitUnitsData DUD in TerminalPaket.IOData.Outputs)
                    {
                        if (DUD.UnitId > count) count = DUD.UnitId;
                    }
                    if (count > 0)
                    {
                        if (count <= 7)
                        {
                            _data[packetpos++] = 0x21;
                            pacline += 2;
                        }
                        if (count > 7 && count <= 15)
                        {
                            _data[packetpos++] = 0x22;
                            pacline += 3;
                        }
                        if (count > 15 && count <= 23)
                        {
                            _data[packetpos++] = 0x23;
                            pacline += 4;
                        }
                        if (count > 23)
                        {
                            _data[packetpos++] = 0x24;
                            pacline += 5;
                        }
                        for (int j = 0; j <= count; j++)
                        {
                            if (j <= 7)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(j) == true) b = (byte)(1 << (7 - j));
                                _data[packetpos] |= b;
                            }
                            if (j == 7 && j < count) packetpos++;
                            if (j > 7 && j <= 15)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(j) == true) b = (byte)(1 << (15 - j));
                                _data[packetpos] |= b;
                            }
                            if (j == 15 && j < count) packetpos++;
                            if (j > 15 && j <= 23)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(j) == true) b = (byte)(1 << (23 - j));
                                _data[packetpos] |= b;
                            }
                            if (j == 23 && j < count) packetpos++;
                            if (j > 23)
                            {
                                byte b = 0;
                                if (TerminalPaket.IOData.getDigitOutputValue(j) == true) b = (byte)(1 << (31 - j));
                                _data[packetpos] |= b;
                            }
                        }
                        
                        packetpos++;
                    }
                    // Analog inputs are sent individually. Each has a tag of 0xC0 plus the unit
                    // id, followed by two BCD bytes in hundredths, with the same 9999 cap and zero
                    // padding as the voltages.
                    foreach (AnalogUnitsData AUD in TerminalPaket.IOData.AnalogInputs)
                    {
                        if (AUD.UnitId < 32)
                        {
                            // Ids of 32 or more are skipped because they would not fit in the
                            // tag's low five bits, and zero or negative readings are skipped too.
                            // Example: id 2 reading 3.3 gives 0xC2, then the digits "03" and "30".
                            if (AUD.UnitData <= 0) continue;
                            _data[packetpos++] = (byte)(0xC0 + AUD.UnitId);
                            pacline += 3;
                            double v = AUD.UnitData * 100;
                            v = Math.Round(v);
                            if (v > 9999) v = 9999;
                            string sv = v.ToString();
                            while (sv.Length < 4) sv = "0" + sv;
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                        }
                    }
                    // Writes the I/O group length, which covers all three item kinds.
                    _data[posline] = pacline;
                }
                // The extended group (tag 0x5F) walks a list of typed entries. Each entry is cast
                // to its concrete class according to Extend_Type.
                if (null != TerminalPaket.ExtendedData)
                {

                    _data[packetpos++] = 0x5F;
                    pacline = 0;
                    posline = packetpos;
                    packetpos++;
                    foreach (Extends ExtendItem in TerminalPaket.ExtendedData.list)
                    {
                        if (ExtendItem.Extend_Type == ExtendType.ET_Counter)
                        {
                            Extends_Counter Extend = (Extends_Counter)ExtendItem;
                            if (Extend.Value > 0)
                            {

                                // A counter item starts with 0x10 plus the counter id. It is
                                // followed by an explicit length byte (1 to 6) and then the value,
                                // most significant byte first.
                                _data[packetpos++] = (byte)(0x10 + Extend.CounterId);
                                long v = Extend.Value;

                                // The length grows by the id byte, the length byte and the
                                // payload. Example: 70000 is 0x011170, giving 0x03, 0x01, 0x11,
                                // 0x70 after the id byte and adding 5.
                                if (v <= 0xff)
                                {
                                    _data[packetpos++] = 0x01;
                                    _data[packetpos++] = (byte)v;
                                    pacline += 3;
                                }
                                if (v > 0xff && v <= 0xffff)
                                {
                                    _data[packetpos++] = 0x02;
                                    _data[packetpos++] = (byte)(v>>8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 4;
                                }
                                if (v > 0xffff && v <= 0xffffff)
                                {
                                    _data[packetpos++] = 0x03;
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 5;
                                }
                                if (v > 0xffffff && v <= 0xffffffff)
                                {
                                    _data[packetpos++] = 0x04;
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 6;
                                }
                                if (v > 0xffffffff && v <= 0xffffffffff)
                                {
                                    _data[packetpos++] = 0x05;
                                    _data[packetpos++] = (byte)(v >> 32);
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 7;
                                }
                                if (v > 0xffffffffff)
                                {
                                    _data[packetpos++] = 0x06;
                                    _data[packetpos++] = (byte)(v >> 40);
                                    _data[packetpos++] = (byte)(v >> 32);
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 8;
                                }
                            }

                        }
                        // A CAN record is always written in full, with zeros where data is
                        // missing, and is not skipped for zero values.
                        if (ExtendItem.Extend_Type == ExtendType.ET_CAN)
                        {
                            Extends_CAN Extend = (Extends_CAN)ExtendItem;
                            _data[packetpos++] = 0x21;
                            // 0x1C is 28, the number of bytes after it: speed 1, gas 1, fuel 6,
                            // tank 1, RPM 2, axle 4, engine hours 6, the Probeg value 6 and
                            // temperature 1. The two header bytes bring the total to the 30 added
                            // at the end.
                            _data[packetpos++] = 0x1C;
                            _data[packetpos++] = (byte)Extend.Speed;
                            _data[packetpos++] = (byte)Extend.Gas;
                            // The fuel counter is sent in tenths as twelve zero-padded decimal
                            // digits in six BCD bytes. Example: 123.4 becomes "000000001234".
                            long v = (long)Math.Round(Extend.FuelCounter * 10);
                            string sv = v.ToString();
                            while (sv.Length < 12) sv = "0" + sv;
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(4, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(6, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(8, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(10, 2));
                            _data[packetpos++] = (byte)Extend.FuelTank;
                            v = Extend.RPM;
                            sv = v.ToString();
                            while (sv.Length < 4) sv = "0" + sv;
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                            // The axle block is four bytes. The first packs AxisNumb into the high
                            // nibble and OverlapCount into the low nibble, and the next three hold
                            // Weight in tenths, high byte first. When NagruzkaOsi is null the
                            // block is all zeros, which keeps the record at a fixed size.
                            if (Extend.NagruzkaOsi != null)
                            {
                                _data[packetpos++] = (byte)((byte)(Extend.NagruzkaOsi.AxisNumb << 4) + Extend.NagruzkaOsi.OverlapCount);
                                int iv = (int)Math.Round(Extend.NagruzkaOsi.Weight * 10);
                                _data[packetpos++] = (byte)(iv >> 16);
                                _data[packetpos++] = (byte)(iv >> 8);
                                _data[packetpos++] = (byte)iv;
                            }
                            else
                            {
                                _data[packetpos++] = 0x00;
                                _data[packetpos++] = 0x00;
                                _data[packetpos++] = 0x00;
                                _data[packetpos++] = 0x00;
                            }
                            // Engine hours are sent in hundredths and Probeg, which follows, in
                            // hundredths as well. Both use the same twelve-digit, six-byte BCD
                            // layout as the fuel counter.
                            v = (long)Math.Round(Extend.MotoHoursCounter * 100);
                            sv = v.ToString();
                            while (sv.Length < 12) sv = "0" + sv;
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(4, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(6, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(8, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(10, 2));
                            v = (long)Math.Round(Extend.Probeg * 100);
                            sv = v.ToString();
                            while (sv.Length < 12) sv = "0" + sv;
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(0, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(2, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(4, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(6, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(8, 2));
                            _data[packetpos++] = ConvertStrtoBCD(sv.Substring(10, 2));
                            // Temperature is offset by 40 so that negatives fit in an unsigned
                            // byte. Example: -10 is sent as 30.
                            _data[packetpos++] = (byte)(Extend.Temp+40);
                            pacline += 30;
                        }
                        // The level-sensor item is written only if at least one of temperature,
                        // value or frequency is positive. Value and frequency are 16-bit with the
                        // low byte first, giving a fixed 6 bytes including tag 0x35.
                        if (ExtendItem.Extend_Type == ExtendType.ET_DUTstrelaD232)
                        {
                            Extends_DUTstrelaD232 Extend = (Extends_DUTstrelaD232)ExtendItem;
                            if (Extend.Temp > 0 || Extend.Value > 0 || Extend.Freq > 0)
                            {
                                _data[packetpos++] = 0x35;
                                _data[packetpos++] = (byte)Extend.Temp;
                                _data[packetpos++] = (byte)Extend.Value;
                                _data[packetpos++] = (byte)(Extend.Value>>8);
                                _data[packetpos++] = (byte)Extend.Freq;
                                _data[packetpos++] = (byte)(Extend.Freq >> 8);
                                pacline += 6;
                            }
                            
                        }
                        // An RFID item uses tag 0x1A, followed by the same length-prefixed,
                        // most-significant-first encoding as the counters. It is omitted when the
                        // RFID is zero or negative.
                        if (ExtendItem.Extend_Type == ExtendType.ET_RFID1)
                        {
                            Extends_RFID1 Extend = (Extends_RFID1)ExtendItem;
                            if (Extend.RFID > 0)
                            {

                                _data[packetpos++] = (byte)0x1A;
                                long v = Extend.RFID;

                                if (v <= 0xff)
                                {
                                    _data[packetpos++] = 0x01;
                                    _data[packetpos++] = (byte)v;
                                    pacline += 3;
                                }
                                if (v > 0xff && v <= 0xffff)
                                {
                                    _data[packetpos++] = 0x02;
                                    _data[packetpos++] = (byte)(v>>8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 4;
                                }
                                if (v > 0xffff && v <= 0xffffff)
                                {
                                    _data[packetpos++] = 0x03;
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 5;
                                }
                                if (v > 0xffffff && v <= 0xffffffff)
                                {
                                    _data[packetpos++] = 0x04;
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 6;
                                }
                                if (v > 0xffffffff && v <= 0xffffffffff)
                                {
                                    _data[packetpos++] = 0x05;
                                    _data[packetpos++] = (byte)(v >> 32);
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 7;
                                }
                                if (v > 0xffffffffff)
                                {
                                    _data[packetpos++] = 0x06;
                                    _data[packetpos++] = (byte)(v >> 40);
                                    _data[packetpos++] = (byte)(v >> 32);
                                    _data[packetpos++] = (byte)(v >> 24);
                                    _data[packetpos++] = (byte)(v >> 16);
                                    _data[packetpos++] = (byte)(v >> 8);
                                    _data[packetpos++] = (byte)(v);
                                    pacline += 8;
                                }
                            }

                        }

                    }
                    // Backfills the extended group's length, which is the sum of the counter, CAN,
                    // sensor and RFID items written above.
                    _data[posline] = pacline;
                }
                // Patches the total length into header bytes 3 and 4, high byte first. The total
                // includes the header itself, since packetpos counts from the first byte of the
                // buffer.
                _data[3] = (byte)(packetpos >> 8);
                _data[4] = (byte)(packetpos);
                // Copies just the bytes written, so the caller gets an array exactly as long as
                // the length in the header.
                data = new byte[packetpos];
                for (int i = 0; i < packetpos; i++)
                {
                    data[i] = _data[i];
                }
            }
            catch 
            {
                // Any exception, including a buffer overrun or a failed cast of an extended entry,
                // leaves the caller with an empty array rather than a partial packet.
                data = new byte[0];
                returnval = false;
            }
            return returnval;
        }
    }
}
