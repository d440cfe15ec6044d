/*
 * Decodes raw binary reports from four tracker protocols into Terminal_Paket objects. Each Razbor_
 * method builds a fresh packet and fills its GPS, time, terminal, I/O and extended fields, either
 * from fixed byte positions or from flag-driven blocks. All four parsers wrap their work in
 * try/catch, report exceptions through goErrorEvent and return false. Whatever was filled before
 * the failure still goes back through the out parameter. Time decoding has its own inner catch
 * that falls back to server UTC time, and three parsers also return false when the decoded clock
 * drifts too far from the local clock. Razbor_FM4 passes each ID/value pair of its variable-length
 * I/O section to Razbor_FM4_value, which needs IOData to exist first.
 */
using System;
namespace LanviNo
{
    public partial class LanviNo
    {
        /// <summary>
        /// Parses a fixed-offset Granit record that needs at least 34 bytes, since the highest
        /// index read is 33. A shorter array throws inside the try, so the method returns false
        /// with a partly filled packet. Multi-byte numbers here are little-endian.
        /// </summary>
        private bool Razbor_Granit26(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool res = true;
            // The packet is created before the try so the out parameter is always assigned, even
            // when parsing throws.
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.Granit;
            // Defaults to a current report; only the signature check below turns it into a
            // black-box record.
            TerminalPaket.PakType = PaketType.PT_current;
            try
            {
                // Bytes 1–4 are compared against a fixed four-byte signature that marks stored
                // (black-box) data.
                if ((data[1] == 0x44) && (data[2] == 0x44) && (data[3] == 0x41) && (data[4] == 0x54))
                {
                    TerminalPaket.PakType = PaketType.PT_BlackBox;
                }
                // The identifier is the 16-bit little-endian number in bytes 8–9, written as
                // decimal text. For example, 0x39, 0x30 gives 57 + 48·256 = 12345.
                TerminalPaket.TerminalInfo.IMEI = ((Int32)data[8] + (Int32)data[9] * 256).ToString();
                try
                {
                    // Seconds after 1970, as a 32-bit little-endian value in bytes 10–13.
                    Int64 seconds = (Int64)(data[10] + data[11] * 256 + data[12] * 256 * 256) + (Int64)(data[13] * 256 * 256 * 256);
                    DateTime DateBase = new DateTime(1970, 1, 1, 0, 0, 0);
                    // AddSeconds throws when the result leaves the DateTime range. The inner catch
                    // then switches to server time instead of failing the whole packet.
                    TerminalPaket.TerminalInfo.TerminalTime = DateBase.AddSeconds(seconds);
                    // A terminal clock more than 182 days from the local clock marks the packet as
                    // failed. The time is still kept and every remaining field is still decoded.
                    if (Math.Abs((DateTime.Now - TerminalPaket.TerminalInfo.TerminalTime).TotalDays) > 182.0)
                    {
                        res = false;
                    }
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                catch
                {
                    // Fallback: stamp with server UTC time and flag that the time did not come
                    // from GPS; res is left unchanged here.
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                }
                // Byte 14 is a bit field consulted after the numeric fields. Bit 0x80 means fix
                // valid, 0x02 digital input 1, 0x08 restart, 0x10/0x20 negate latitude/longitude,
                // and 0x40 is a ninth heading bit.
                Byte MsgType = data[14];
                // Byte 15 packs the satellite count in the high nibble and PDOP in the low nibble,
                // e.g. 0x75 gives 7 satellites and PDOP 5.
                TerminalPaket.GPSData.TrackedSatellites = (Byte)((data[15] & 0xF0) >> 4);
                TerminalPaket.GPSData.PDOP = data[15] & 0x0F;
                // Whole degrees come from bytes 16 and 17; the fractional part is added below.
                TerminalPaket.GPSData.Longitude = (Double)data[16];
                TerminalPaket.GPSData.Latitude = (Double)data[17];
                // Bytes 18–19 hold thousandths of a minute, and dividing by 1000 then by 60
                // converts them to degrees. For example, 30000 → 30.000 minutes → 0.5°, so 37
                // whole degrees becomes 37.5.
                Double d16 = (Int32)data[18] + (Int32)data[19] * 256;
                d16 /= 1000;
                d16 /= 60;
                TerminalPaket.GPSData.Longitude += d16;

                // Same minutes-to-degrees conversion for latitude, from bytes 20–21.
                Double d17 = (Int32)data[20] + (Int32)data[21] * 256;
                d17 /= 1000;
                d17 /= 60;
                TerminalPaket.GPSData.Latitude += d17;
                // Byte 22 is scaled by 1.852, the knots-to-km/h factor.
                TerminalPaket.GPSData.Speed = (Double)data[22] * 1.852;
                // The heading byte holds only the low 8 bits; MsgType bit 0x40 adds 256 further
                // down.
                TerminalPaket.GPSData.Direction = (Double)data[23];
                // 16-bit little-endian distance from bytes 24–25.
                TerminalPaket.GPSData.LastDistance = (Double)data[24] + (Double)data[25] * 256;

                TerminalPaket.IOData = new IO_Data();
                // Four 10-bit analog values: the low 8 bits are in bytes 26–29 (inputs 1–4), and
                // the top 2 bits of each are packed into byte 30. Input 1 uses bits 0–1, input 2
                // bits 2–3, input 3 bits 4–5 and input 4 bits 6–7. For input 4, byte 29 = 44 and
                // byte 30 = 0x40 give 44 + 1·256 = 300, stored as 3.00. Entries are added in the
                // order 4, 3, 2, 1.
                Int32 val = data[29] + ((data[30] & 0xC0) >> 6) * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, val / 100.0));

                val = data[28] + ((data[30] & 0x30) >> 4) * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, val / 100.0));

                val = data[27] + ((data[30] & 0x0C) >> 2) * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, val / 100.0));

                val = data[26] + (data[30] & 0x3) * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, val / 100.0));

                // Altitude is byte 31 in steps of 10.
                TerminalPaket.GPSData.Altitude = (Double)data[31] * 10;
                // Byte 33 is the highest index this parser reads.
                TerminalPaket.TerminalInfo.ActionNumber = data[33];
                // Validity starts from MsgType bit 0x80, but the sign bits and range checks below
                // can still clear it.
                if ((MsgType & 0x80) > 0)
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                // Digital input 1 is only added when its bit is set; a cleared bit adds no entry
                // rather than a false one.
                if ((MsgType & 0x02) > 0)
                    TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, true));
                if ((MsgType & 0x08) > 0)
                    TerminalPaket.TerminalInfo.Restarted = true;

                // Negation happens after the fractional minutes were added, so the whole
                // coordinate flips. Either sign bit also forces the fix invalid.
                if ((MsgType & 0x10) != 0)
                {
                    TerminalPaket.GPSData.Latitude *= -1;
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                }
                if ((MsgType & 0x20) != 0)
                {
                    TerminalPaket.GPSData.Longitude *= -1;
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                }

                // Extends the heading to 9 bits, e.g. byte 23 = 50 with bit 0x40 set gives 306.
                if ((MsgType & 0x40) > 0)
                    TerminalPaket.GPSData.Direction += 256;

                // The accepted window is longitude 1–180 and latitude 20–70. Negated coordinates
                // fall below the lower limits, so a packet with a sign bit stays invalid either
                // way.
                if (TerminalPaket.GPSData.Longitude < 1)
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                if (TerminalPaket.GPSData.Latitude < 20)
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                if (TerminalPaket.GPSData.Longitude > 180)
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                if (TerminalPaket.GPSData.Latitude > 70)
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
            }
            catch (Exception ex)
            {
                // Any exception, such as an index past the end of a short array, fails the packet.
                // Fields filled before the throw remain in the out parameter.
                res = false;
                goErrorEvent(ex);
            }

            return res;
        }
        /// <summary>
        /// Parses a fixed-layout Locarus record of at least 25 bytes (highest index 24), with
        /// little-endian words. Several bytes are shared between fields: bytes 12 and 14 feed the
        /// longitude word and other values, and byte 15 carries status flags besides the start of
        /// the time word.
        /// </summary>
        private bool Razbor_Locarus(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool res = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.GSMData = new GSM_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.Locarus;
            // Always flagged as black-box data; no signature check is made.
            TerminalPaket.PakType = PaketType.PT_BlackBox;

            try
            {
                // Each nibble of byte 4 picks a letter, from 1 → 'A' through 15 → 'O'. A zero
                // nibble indexes -1 and throws, which the outer catch turns into a failed packet.
                Byte code = (byte)((data[4] & 0xF0) >> 4);
                Char ch = "ABCDEFGHIJKLMNO"[code - 1];
                TerminalPaket.TerminalInfo.IMEI = ch.ToString();

                code = (byte)(data[4] & 0x0F);
                ch = "ABCDEFGHIJKLMNO"[code - 1];
                TerminalPaket.TerminalInfo.IMEI += ch.ToString();


                // 24-bit little-endian serial from bytes 1–3, left-padded to six digits. For
                // example, byte 4 = 0x12 and serial 1234 yield "AB001234", and values above 999999
                // keep all their digits.
                Int32 serialNumber = data[3] * 256 * 256 + data[2] * 256 + data[1];
                string serialText = serialNumber.ToString();

                while (serialText.Length<6)
                {
                    serialText = "0" + serialText;
                }
                TerminalPaket.TerminalInfo.IMEI += serialText;


                try
                {
                    // Bytes 15–18 form a 32-bit word: wn is bits 2–11 (10 bits) and tow is bits
                    // 12–31 (20 bits). Bits 0–1 are the status flags read further down.
                    Int32 test = data[18] * 256 * 256 * 256 + data[17] * 256 * 256 + data[16] * 256 + data[15];
                    Int32 wn = (test & 0x00000FFC) >> 2;
                    Int32 tow = (test >> 12) & 0xFFFFF;
                    // Worked example: wn = 1 and tow = 60 give 915148800 + 604800 + 60 = 915753660
                    // seconds after 1970.
                    tow = 915148800 + wn * 604800 + tow;
                    DateTime DateBase = new DateTime(1970, 1, 1, 0, 0, 0);
                    // TimeSource is not set here; it is chosen below from the fix state.
                    TerminalPaket.Time = DateBase.AddSeconds(tow);
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    // Unlike the other parsers, a time failure here also fails the packet, which
                    // skips the time-source choice below.
                    res = false;
                }

                // In bytes 7–10, the low 26 bits are latitude in units of 1/131072 degree, e.g.
                // 7274496 → 55.5°. The top 6 bits of this word are the high bits of the longitude.
                Int32 locaras_lat_1 = data[10] * 256 * 256 * 256 + data[9] * 256 * 256 + data[8] * 256 + data[7];
                Double locaras_lat = 0;
                Double locaras_lon = 0;
                Int32 lon_fract = locaras_lat_1 & 0x03FFFFFF;
                locaras_lat = lon_fract / 131072.0;
                // Shifting by 6 and masking with 0x3F00000 moves bits 26–31 down to bits 20–25.
                // The low 20 bits of the bytes 11–14 word then complete a 26-bit longitude in the
                // same units.
                lon_fract = (locaras_lat_1 >> 6) & 0x3F00000;
                Int32 locaras_lon_1 = data[14] * 256 * 256 * 256 + data[13] * 256 * 256 + data[12] * 256 + data[11];
                lon_fract += locaras_lon_1 & 0xFFFFF;
                locaras_lon = lon_fract / 131072.0;
                // Speed is bits 20–27 of the bytes 11–14 word, stored as-is with no unit scaling.
                Int32 speed_coord = (locaras_lon_1 >> 20) & 0xFF;
                TerminalPaket.GPSData.Latitude = locaras_lat;
                TerminalPaket.GPSData.Longitude = locaras_lon;
                TerminalPaket.GPSData.Speed = speed_coord;
                // This layout carries no heading or altitude, so both are zeroed.
                TerminalPaket.GPSData.Direction = 0;
                TerminalPaket.GPSData.Altitude = 0;
                // Bit 0 of byte 15 is the fix flag.
                if ((data[15] & 0x01) == 1)
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                // Reached only with a decoded time: a valid fix marks the time as GPS, otherwise
                // as the terminal's own clock.
                if (res)
                {
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    }
                    else
                    {
                        TerminalPaket.GPSData.gps_time = false;
                        TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                    }


                }

                // Bit 1 of byte 15 selects GPRS versus no GSM.
                if ((data[15] >> 1 & 0x01) == 1)
                    TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                else
                    TerminalPaket.GSMData.State = GSMstate.GSM_none;

                // External power reuses byte 12, also a longitude byte, divided by 7, e.g. 84 →
                // 12.0.
                Int32 test_1 = data[12] ;
                TerminalPaket.TerminalInfo.ExtPower=test_1/7.0;

                // Bytes 19–22 as one word: digital input 1 is bit 19 and digital input 2 is bit
                // 30. Both inputs are always added with an explicit true or false.
                Int32 aio = data[22] * 256 * 256 * 256 + data[21] * 256 * 256 + data[20] * 256 + data[19];

                Boolean digi_b;

                if ((aio & 0x00080000) > 0)
                    digi_b = true;
                else
                    digi_b = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, digi_b));

                if ((aio & 0x40000000) > 0)
                    digi_b = true;
                else
                    digi_b = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, digi_b));

                // Analog 1 keeps bits 11–18 but shifts by only 9, so the result lands in bits 2–9
                // and is always a multiple of 4. For example, all eight bits set gives 1020 →
                // 10.20.
                test_1= (aio & 0x0007F800) >> 9;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1,test_1/100.0));
                // Analog 2 is the 10-bit field in bits 20–29, divided by 100.
                test_1 = (aio & 0x3FF00000) >> 20;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, test_1 / 100.0));

                // Outputs 1 and 2 are bits 4 and 5 of byte 14, which sit above the speed field in
                // the longitude word.
                aio = data[14] ;

                if ((aio & 0x10) > 0)
                    digi_b = true;
                else
                    digi_b = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(1, digi_b));

                if ((aio & 0x20) > 0)
                    digi_b = true;
                else
                    digi_b = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(2, digi_b));

                TerminalPaket.ExtendedData = new Extended_Data();
                Extends ext;

                // Bytes 23 and 24 are stored as raw counter values with IDs 1 and 2.
                ext = new Extends_Counter();
                ext.Extend_Type = ExtendType.ET_Counter;
                ((Extends_Counter)ext).CounterId = 1;
                ((Extends_Counter)ext).Value = data[23];
                TerminalPaket.ExtendedData.Add(ext);

                ext = new Extends_Counter();
                ext.Extend_Type = ExtendType.ET_Counter;
                ((Extends_Counter)ext).CounterId = 2;
                ((Extends_Counter)ext).Value = data[24];
                TerminalPaket.ExtendedData.Add(ext);
            }
            catch (Exception ex)
            {
                res = false;
                goErrorEvent(ex);
            }

            return res;
        }
        /// <summary>
        /// Parses an FM4 record with big-endian numbers: fixed fields occupy bytes 3–25, then an
        /// I/O section starts at byte 27 with four groups. Errors inside the I/O section are
        /// reported but leave the result true, so GPS and time data survive a truncated tail.
        /// </summary>
        private bool Razbor_FM4(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool res = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.FM4;
            TerminalPaket.PakType = PaketType.PT_current;
            try
            {
                // This layout supplies no identifier, so IMEI is set empty.
                TerminalPaket.TerminalInfo.IMEI = "";
                try
                {
                    // 48-bit big-endian millisecond count in bytes 3–8 (byte 8 lowest), divided by
                    // 1000 into whole seconds after 1970; the sub-second remainder is dropped.
                    Int64 timestamp = (Int64)data[7];
                    timestamp = (Int64)data[8] + timestamp * 256;
                    timestamp += (Int64)data[6] * 256 * 256;
                    timestamp += (Int64)data[5] * 256 * 256 * 256;
                    timestamp += (Int64)data[4] * 256 * 256 * 256 * 256;
                    timestamp += (Int64)data[3] * 256 * 256 * 256 * 256 * 256;
                    timestamp = timestamp / 1000;

                    DateTime DateBase = new DateTime(1970, 1, 1, 0, 0, 0);
                    TerminalPaket.TerminalInfo.TerminalTime = DateBase.AddSeconds(timestamp);
                    Double Dday=(DateTime.Now - TerminalPaket.TerminalInfo.TerminalTime).TotalDays;
                    // The drift limit here is 360 days. As in Granit, exceeding it fails the
                    // packet but keeps the decoded fields.
                    if (Math.Abs(Dday) > 360.0)
                    {
                        res = false;
                    }
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                }
                // Byte 9 is stored as ActionNumber.
                TerminalPaket.TerminalInfo.ActionNumber = data[9];
                // Coordinates are 32-bit big-endian integers in bytes 10–13 and 14–17, scaled by
                // 10^7, e.g. 255000000 → 25.5°.
                Double TempLongitude = data[13] + data[12] * 256 + data[11] * 256 * 256 + data[10] * 256 * 256 * 256;
                TempLongitude /= 10000000;
                TerminalPaket.GPSData.Longitude = TempLongitude;
                Double TempLatitude = data[17] + data[16] * 256 + data[15] * 256 * 256 + data[14] * 256 * 256 * 256;
                TempLatitude /= 10000000;
                TerminalPaket.GPSData.Latitude = TempLatitude;
                // Altitude, heading and speed are 16-bit big-endian values in bytes 18–19, 20–21
                // and 23–24; satellites is the single byte 22.
                TerminalPaket.GPSData.Altitude = data[19] + data[18] * 256;
                TerminalPaket.GPSData.Direction = data[21] + data[20] * 256;
                TerminalPaket.GPSData.TrackedSatellites = data[22];
                TerminalPaket.GPSData.Speed = data[24] + data[23] * 256;
                // Speed is the only check deciding fix validity in this parser; coordinates are
                // not range-checked.
                if (TerminalPaket.GPSData.Speed > 300) // скорость выше 300 недопустима, значит ошибка в GPS
                {
                    TerminalPaket.GPSData.Speed = 0;
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                }
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                // IOData must exist before Razbor_FM4_value runs, because that method adds to its
                // lists without creating it.
                TerminalPaket.IOData = new IO_Data();
                Byte CountN1 = data[26];

           
                    try
                    {
                        // Each group is a count byte followed by that many entries of one ID byte
                        // plus a big-endian value of 1, 2, 4 or 8 bytes. For example, data[27] = 2
                        // with two 1-byte entries moves offset 28 → 30 → 32, where the 2-byte
                        // group's count is read.
                        Int32 offset=27;
                        Byte CountX1 = data[offset];
                        // Both branches step past the count byte, so a zero count leaves offset on
                        // the next group's count.
                        if (CountX1 > 0)
                        {
                            offset++;
                            // Every entry moves offset forward by 1 plus the value size. The next
                            // group's count byte is then read at the new offset.
                            for (Int32 i = 0; i < CountX1; i++)
                            {
                                Int64 ValueA = data[offset + 1];
                                // Each pair is interpreted by Razbor_FM4_value, which drops IDs it
                                // has no case for.
                                Razbor_FM4_value(data[offset], ValueA, ref TerminalPaket);
                                offset += 2;
                            }
                        }
                        else
                            offset++;
                        Byte CountX2 = data[offset];
                        if (CountX2 > 0)
                        {
                            offset++;
                            for (Int32 i = 0; i < CountX2; i++)
                            {
                                Int64 ValueA = data[offset + 2] + data[offset + 1] * 256;
                                Razbor_FM4_value(data[offset], ValueA, ref TerminalPaket);
                                offset += 3;
                            }
                        }
                        else
                            offset++;

                        Byte CountX4 = data[offset];
                        if (CountX4 > 0)
                        {
                            offset++;
                            for (Int32 i = 0; i < CountX4; i++)
                            {
                                // The top byte is cast to Int64, so a 4-byte value reads as
                                // unsigned, up to 4294967295.
                                Int64 ValueA = data[offset + 4] + data[offset + 3] * 256 + data[offset + 2] * 256 * 256 + (Int64)data[offset + 1] * 256 * 256 * 256;
                                Razbor_FM4_value(data[offset], ValueA, ref TerminalPaket);
                                offset += 5;
                            }
                        }
                        else
                            offset++;
                        Byte CountX8 = data[offset];
                        if (CountX8 > 0)
                        {
                            offset++;
                            for (Int32 i = 0; i < CountX8; i++)
                            {
                                // Bytes 1–8 after the ID form the value, most significant first.
                                Int64 ValueA = data[offset + 8] + data[offset + 7] * 256 + data[offset + 6] * 256 * 256 + (Int64)data[offset + 5] * 256 * 256 * 256 + (Int64)data[offset + 4] * 256 * 256 * 256 * 256 + (Int64)data[offset + 3] * 256 * 256 * 256 * 256 * 256 + (Int64)data[offset + 2] * 256 * 256 * 256 * 256 * 256 * 256 + (Int64)data[offset + 1] * 256 * 256 * 256 * 256 * 256 * 256 * 256;
                                Razbor_FM4_value(data[offset], ValueA, ref TerminalPaket);
                                offset += 9;
                            }
                        }
                        else
                            offset++;
                    }
                    catch (Exception ex) { goErrorEvent(ex); }
        

            }
            catch (Exception ex)
            {
                // Failures before the I/O section fail the whole packet.
                res = false;
                goErrorEvent(ex);

            }

            return res;
        }
        /// <summary>
        /// Parses a GH12 record: a fixed header in bytes 3–7, then optional blocks flagged by byte
        /// 7 and read in sequence through the cursor pak_i. Blocks and sub-fields vary in length,
        /// so every read must advance pak_i in exact order; a flag that disagrees with the data
        /// shifts every later field.
        /// </summary>
        private bool Razbor_GH12(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool res = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.GH12;
            TerminalPaket.PakType = PaketType.PT_current;
            try
            {
                TerminalPaket.TerminalInfo.IMEI = "";
                try
                {
                    // 28-bit big-endian second count: the low nibble of byte 3 plus bytes 4–6,
                    // added to the fixed base below.
                    Int64 seconds = (Int64)data[6] + (Int64)data[5] * 256 + (Int64)data[4] * 256 * 256 + (Int64)(data[3] & 0x0F) * 256 * 256 * 256;

                    DateTime DateBase = new DateTime(2007, 1, 1, 0, 0, 0);
                    TerminalPaket.TerminalInfo.TerminalTime = DateBase.AddSeconds(seconds);
                    Double Dday = (DateTime.Now - TerminalPaket.TerminalInfo.TerminalTime).TotalDays;
                    // Same 360-day drift rule as FM4.
                    if (Math.Abs(Dday) > 360.0)
                    {
                        res = false;
                    }
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                }

                // The top two bits of byte 3, unused by the time, become ActionNumber 0–3.
                TerminalPaket.TerminalInfo.ActionNumber = (byte)((data[3] & 0xC0) >> 6);

                // Byte 7 flags which blocks follow, in this order: 0x01 position, 0x02 power, 0x04
                // DOP values, 0x08 a list of numbered 32-bit values. pak_i starts right after this
                // byte.
                UInt32 i_flag = data[7];
                Int32 pak_i = 8;
                if ((i_flag & 0x01) > 0)
                {
                    byte f_flag = data[pak_i++];
                    // The fix is marked valid whenever the position block is present, even if it
                    // has no coordinate sub-field.
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                    if ((f_flag & 0x01) > 0)
                    {
                        // The four bytes are reversed before BitConverter.ToSingle, turning the
                        // big-endian float in the record into the little-endian order BitConverter
                        // expects on a little-endian host.
                        TerminalPaket.GPSData.Latitude = BitConverter.ToSingle(new Byte[] { data[pak_i + 3], data[pak_i + 2], data[pak_i + 1], data[pak_i] }, 0);
                        pak_i += 4;
                        TerminalPaket.GPSData.Longitude = BitConverter.ToSingle(new Byte[] { data[pak_i + 3], data[pak_i + 2], data[pak_i + 1], data[pak_i] }, 0);
                        pak_i += 4;
                    }

                    if ((f_flag & 0x02) > 0)
                    {
                        // Altitude is a signed 16-bit big-endian value, so negative heights keep
                        // their sign.
                        TerminalPaket.GPSData.Altitude = BitConverter.ToInt16(new Byte[] { data[pak_i + 1], data[pak_i] }, 0);
                        pak_i += 2;
                    }
                    if ((f_flag & 0x04) > 0)
                    {
                        // The heading byte spans a full circle in 256 steps, e.g. 64 → 90°.
                        TerminalPaket.GPSData.Direction = (Double)data[pak_i++] * 360 / 256;
                    }
                    if ((f_flag & 0x08) > 0)
                    {
                        TerminalPaket.GPSData.Speed = data[pak_i++];
                    }
                    if ((f_flag & 0x10) > 0)
                    {
                        TerminalPaket.GPSData.TrackedSatellites = data[pak_i++];
                    }
                    if ((f_flag & 0x20) > 0)
                    {
                        // GSMData is created only when a GSM sub-field first needs it, and later
                        // sub-fields reuse it.
                        if (TerminalPaket.GSMData == null) TerminalPaket.GSMData = new GSM_Data();
                        // C# evaluates operands left to right, so the first pak_i++ reads the high
                        // byte; LAC and CellID are each 16-bit big-endian.
                        TerminalPaket.GSMData.LAC = data[pak_i++] * 256 + data[pak_i++];
                        TerminalPaket.GSMData.CellID = data[pak_i++] * 256 + data[pak_i++];
                    }
                    if ((f_flag & 0x40) > 0)
                    {
                        if (TerminalPaket.GSMData == null) TerminalPaket.GSMData = new GSM_Data();
                        TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                        // The signal byte is rescaled against 31, e.g. 31 → 100 and 15 → about
                        // 48.4. This field alone sets GPRS state.
                        TerminalPaket.GSMData._GSMStrength = ((double)data[pak_i++])*100/31;
                    }
                    if ((f_flag & 0x80) > 0)
                    {
                        if (TerminalPaket.GSMData == null) TerminalPaket.GSMData = new GSM_Data();
                        // 32-bit big-endian network code, again relying on left-to-right
                        // evaluation.
                        TerminalPaket.GSMData.NetworkCode = data[pak_i++] * 256 * 256 * 256 + data[pak_i++] * 256 * 256 + data[pak_i++] * 256 + data[pak_i++];
                    }

                }
                if ((i_flag & 0x02) > 0)
                {
                    // Each power entry is a type byte and one value byte. Only type 0x01 is stored
                    // (value / 100, e.g. 250 → 2.50); other types are stepped over so the cursor
                    // stays aligned.
                    byte val_count = data[pak_i++];
                    if (val_count > 0)
                    {
                        for (int i = 0; i < val_count; i++)
                        {
                            byte power_type = data[pak_i++];
                            int power = data[pak_i++];
                            if (power_type == 0x01)
                                TerminalPaket.TerminalInfo.IntPower = power / 100.00;
                        }
                    }
                }
                if ((i_flag & 0x04) > 0)
                {
                    // DOP entries are a type byte plus a 16-bit big-endian value in tenths: 0x14
                    // HDOP, 0x15 VDOP, 0x16 PDOP. For example, type 0x14 with bytes 0x00 0x0F
                    // gives HDOP 1.5.
                    byte d_count = data[pak_i++];
                    if (d_count > 0)
                    {
                        for (int i = 0; i < d_count; i++)
                        {
                            byte dop_type = data[pak_i++];
                            int dop = data[pak_i++] * 256 + data[pak_i++];
                            if (dop_type == 0x14)
                                TerminalPaket.GPSData.HDOP = dop / 10.00;
                            if (dop_type == 0x15)
                                TerminalPaket.GPSData.VDOP = dop / 10.00;
                            if (dop_type == 0x16)
                                TerminalPaket.GPSData.PDOP = dop / 10.00;
                        }
                    }
                }
                // Entries in this block are an ID byte and a 32-bit big-endian value, five bytes
                // each.
                if ((i_flag & 0x08) > 0)
                {
                    byte n_count = data[pak_i++];
                    if (n_count > 0)
                    {
                        for (int i = 0; i < n_count; i++)
                        {
                            byte n = data[pak_i++];
                            int l = data[pak_i++] * 256 * 256 * 256 + data[pak_i++] * 256 * 256 + data[pak_i++] * 256 + data[pak_i++];

                        }
                    } 
                }
            }
            catch (Exception ex)
            {
                // Running past the end of data while following the flags fails the packet; earlier
                // fields remain in the out parameter.
                res = false;
                goErrorEvent(ex);

            }

            return res;
        }
        /// <summary>
        /// Maps one FM4 I/O ID and its value onto the packet, and is called from Razbor_FM4 after
        /// IOData is created. IDs with no case, and the empty cases, are dropped silently.
        /// </summary>
        private void Razbor_FM4_value(Byte ID, Int64 Value, ref Terminal_Paket TerminalPaket)
        {
            Extends ext;
            switch (ID)
            {
                // Digital inputs 1–4 are added only when non-zero, so a cleared input produces no
                // entry.
                case 0x01: if (Value > 0) TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, true)); break;
                case 0x02: if (Value > 0) TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, true)); break;
                case 0x03: if (Value > 0) TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(3, true)); break;
                case 0x04: if (Value > 0) TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(4, true)); break;
                case 0x05: break;
                case 0x06: break;
                case 0x07: break;
                case 0x08: break;
                // IDs 0x09–0x0B and 0x13 are analog inputs 1–4 in thousandths, e.g. 12345 →
                // 12.345. A zero reading is not added.
                case 0x09: if (Value > 0) TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, Value / 1000.0)); break;
                case 0x0A: if (Value > 0) TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, Value / 1000.0)); break;
                case 0x0B: if (Value > 0) TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, Value / 1000.0)); break;
                case 0x13: if (Value > 0) TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, Value / 1000.0)); break;
                case 0x14: break;

                // Power values are stored even when zero, divided by 1000, e.g. 12450 → 12.45.
                case 0x42: TerminalPaket.TerminalInfo.ExtPower = (Double)Value / 1000; break;
                case 0x43: TerminalPaket.TerminalInfo.IntPower = (Double)Value / 1000; break;
                case 0x15:
                    {
                        // A fresh GSM_Data replaces any earlier one each time this ID appears.
                        TerminalPaket.GSMData = new GSM_Data();
                        // Signal level: 0 means no GSM, 1–5 map to strength Value·20 (5 → 100)
                        // with GPRS state, and 6 or more gives unknown state.
                        if (Value == 0)
                            TerminalPaket.GSMData.State = GSMstate.GSM_none;
                        else
                            if (Value < 6)
                            {
                                TerminalPaket.GSMData._GSMStrength = (byte)(Value * 20);
                                TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                            }
                            else
                                TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                        break;
                    }
                case 0x4D: break;
                case 0x4C:
                    {
                        // Counter 1 keeps the raw value. ExtendedData is created on first use so
                        // that several extended entries can accumulate.
                        ext = new Extends_Counter();
                        ext.Extend_Type = ExtendType.ET_Counter;
                        ((Extends_Counter)ext).CounterId = 1;
                        ((Extends_Counter)ext).Value = Value;

                        if (TerminalPaket.ExtendedData == null)
                            TerminalPaket.ExtendedData = new Extended_Data();
                        TerminalPaket.ExtendedData.Add(ext);
                        break;
                    }
                case 0x4E:
                    {
                        // The whole value of this ID is stored as the RFID.
                        ext = new Extends_RFID1();
                        ext.Extend_Type = ExtendType.ET_RFID1;
                        ((Extends_RFID1)ext).RFID = Value;

                        if (TerminalPaket.ExtendedData == null)
                            TerminalPaket.ExtendedData = new Extended_Data();
                        TerminalPaket.ExtendedData.Add(ext);

                        break;
                    }
            }
        }
    }
}
