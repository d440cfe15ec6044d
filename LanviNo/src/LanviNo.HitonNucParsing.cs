/*
 * Decodes raw binary packets from four terminal protocols (BM, Hiton, NUC51 and 2B) into
 * Terminal_Paket objects, each method reading fields at fixed byte offsets. Every method first
 * creates the packet and assigns it to the out parameter, tags the protocol and marks it as a
 * current packet, then fills time, position, GPS and GSM state, power and I/O lists. Time is
 * decoded inside its own try block, so a bad timestamp falls back to server UTC without stopping
 * the rest of the decode. Any other exception, such as an index past the end of a short packet, is
 * passed to goErrorEvent and makes the method return false. The caller still receives a partly
 * filled packet in that case. The methods share no state; the Hiton decoder relies on
 * ConvertBCDtoStr for its BCD fields.
 */
using System;
using System.Globalization;

namespace LanviNo
{
    public partial class LanviNo
    {
        #region Razborok
        /// <summary>
        /// Decodes a BM packet. Byte 0 acts as a validity marker: 0xAA means the GPS fix and the
        /// GPS timestamp are used, and any other value falls back to the terminal clock. The method
        /// needs at least 46 bytes, up to the MDOP field at bytes 44-45.
        /// </summary>
        private Boolean Razbor_BM(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            Boolean ok = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.BM;
            TerminalPaket.PakType = PaketType.PT_current;
            try
            {
                // Timestamps are four-byte little-endian counts of seconds since the Unix epoch.
                // Bytes 1-4 hold the terminal clock and bytes 5-8 hold the GPS time.
                Int64 UTC;
                //Основное время
                try
                {
                    UTC = data[1] + data[2] * 256 + data[3] * 256 * 256 + (Int64)(data[4] * 256 * 256 * 256);
                    DateTime Date1970 = new DateTime(1970, 1, 1, 0, 0, 0);
                    TerminalPaket.TerminalInfo.TerminalTime = Date1970.AddSeconds(UTC);

                    UTC = data[5] + data[6] * 256 + data[7] * 256 * 256 + (Int64)(data[8] * 256 * 256 * 256);
                    Date1970 = new DateTime(1970, 1, 1, 0, 0, 0);
                        // The GPS time is only trusted when the marker byte is 0xAA. Otherwise the
                        // terminal time read just above is reused, so that assignment has to come
                        // first.
                        if (data[0]==0xAA)
                        {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.Time = Date1970.AddSeconds(UTC);
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;                        }
                    else
                    {
                        TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                        TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                    }
                }
                catch
                {
                    // This runs when the packet is too short to hold the timestamp fields. The
                    // server's current UTC time is used, but ok is not cleared, so the method can
                    // still return true.
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server; 
                    TerminalPaket.GPSData.gps_time = false;
                }
                // Latitude degrees and whole minutes are packed as decimal digits in a
                // little-endian 16-bit value. 5512 gives "5512", which is 55 degrees and 12
                // minutes. The padding to 4 digits keeps Substring from throwing on small values.
                Int32 Temp = data[13] * 256 + data[12];
                string degMinText = Temp.ToString();
                while (degMinText.Length < 4) degMinText = '0' + degMinText;
                TerminalPaket.GPSData.Latitude = Int32.Parse(degMinText.Substring(0, 2));
                double minutes = Int32.Parse(degMinText.Substring(2, 2));
                // Bytes 9-11 form a 24-bit little-endian count of millionths of a minute. For
                // example, 500000 adds 0.5, so 12 minutes become 12.5 and the result is 55 +
                // 12.5/60 ≈ 55.2083.
                Temp = data[11] * 256 * 256 + data[10] * 256 + data[9];
                minutes += Temp / 1000000.0;
                TerminalPaket.GPSData.Latitude += minutes / 60.0;

                // Longitude uses five digits: three for degrees, then two for minutes. So 12345 is
                // 123 degrees and 45 minutes. It is padded to 5 digits so Substring(3, 2) always
                // exists. A value of 100000 or more would give six digits and misplace the split.
                Temp = data[18] * 256 + data[17];
                degMinText = Temp.ToString();
                while (degMinText.Length < 5) degMinText = '0' + degMinText;
                TerminalPaket.GPSData.Longitude = Int32.Parse(degMinText.Substring(0, 3));
                minutes = Int32.Parse(degMinText.Substring(3, 2));
                Temp = data[16] * 256 * 256 + data[15] * 256 + data[14];
                minutes += Temp / 1000000.0;
                TerminalPaket.GPSData.Longitude += minutes / 60.0;

                // The raw speed byte is multiplied by 1.852, the factor that converts knots to
                // km/h. It tops out at 255 × 1.852 ≈ 472.3.
                TerminalPaket.GPSData.Speed = data[19] * 1.852;
                // The heading is big-endian (high byte first), unlike the little-endian timestamps
                // and coordinates above.
                TerminalPaket.GPSData.Direction = data[20] * 256 + data[21];

                // The hemisphere bytes are ASCII letters. The sign is flipped only after degrees
                // and minutes are fully combined, so the minutes are added to a positive value
                // first.
                if (data[22] == (Int32)'W')
                    TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * (-1);
                if (data[23] == (Int32)'S')
                    TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * (-1);

                TerminalPaket.TerminalInfo.ActionNumber = data[24];

                // The eight analog bytes at offsets 25-32 are scaled by the same factor and added
                // as channels 1 to 8, in order.
                const double key5 = 0.05647058823529412;
                //аналоговые входы
                TerminalPaket.IOData = new IO_Data();
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, data[25] * key5));
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, data[26] * key5));
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, data[27] * key5));

                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, data[28] * key5));
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(5, data[29] * key5));
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(6, data[30] * key5));

                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(7, data[31] * key5));
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(8, data[32] * key5));

                //бинарные входы
                Boolean bitSet;
                // Bit n of byte 33 becomes digital input n+1: 0x01 is input 1 and 0x80 is input 8.
                // All eight inputs are always added, whether set or clear.
                if ((data[33] & 0x01) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, bitSet));
                if ((data[33] & 0x02) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, bitSet));
                if ((data[33] & 0x04) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(3, bitSet));
                if ((data[33] & 0x08) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(4, bitSet));
                if ((data[33] & 0x10) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(5, bitSet));
                if ((data[33] & 0x20) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(6, bitSet));
                if ((data[33] & 0x40) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(7, bitSet));
                if ((data[33] & 0x80) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(8, bitSet));

                const double key9 = 0.21568627450980393;
                // External power is read from byte 35 and internal power from byte 34, each scaled
                // by its own constant.
                TerminalPaket.TerminalInfo.ExtPower = data[35] * key9;
                const double key10 = 0.0196078431372549;
                TerminalPaket.TerminalInfo.IntPower = data[34] * key10;
                // The restart counter is a big-endian 16-bit value, from 0 to 65535.
                TerminalPaket.TerminalInfo.RestartCount = data[36] * 256 + data[37];
                // State 0 means off. States 1 and 2 count as valid only when the marker byte is
                // 0xAA. Any other value leaves the GPS state at its default.
                if (data[38] == 0x00) TerminalPaket.GPSData.State = GPSstate.GPS_off;
                if (data[38] == 0x02 || data[38] == 0x01)
                    if (data[0] == 0xAA) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                    else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                TerminalPaket.GSMData = new GSM_Data();
                // Codes 0 to 4 map to GSM states. Any other code leaves the state unchanged.
                if (data[39] == 0x00) TerminalPaket.GSMData.State = GSMstate.GSM_none;
                if (data[39] == 0x01) TerminalPaket.GSMData.State = GSMstate.GSM_wait;
                if (data[39] == 0x02) TerminalPaket.GSMData.State = GSMstate.GSM_voice;
                if (data[39] == 0x03) TerminalPaket.GSMData.State = GSMstate.GSM_CSD;
                if (data[39] == 0x04) TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;

                // A level above 31 overrides the state chosen above with unknown and leaves the
                // strength unset. Otherwise 0-31 maps linearly to a percentage: 31 gives 100 and
                // 15 gives about 48.4.
                if (data[40] > 31) TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                else
                    TerminalPaket.GSMData._GSMStrength =
                        data[40] * 100.0 / 31;



                TerminalPaket.GSMData.Errors = data[41];

                // The altitude is big-endian. Values above 32768 are read as negative, using the
                // excess over 32768: 32778 becomes -10. The value 32768 itself stays positive.
                Int32 alttemp = data[42] * 256 + data[43];
                if (alttemp > 32768) alttemp = (alttemp - 32768) * (-1);

                TerminalPaket.GPSData.Altitude = alttemp;

                // MDOP is sent in hundredths, so 150 becomes 1.5.
                Int32 mdoptemp = data[44] * 256 + data[45];
                TerminalPaket.GPSData.MDOP = mdoptemp / 100.0;
            }
            catch (Exception e)
            {
                // The packet built so far is still returned through the out parameter. Callers
                // must check the return value before using it.
                ok = false;
                goErrorEvent(e);
            }
            return ok;
        }

        /// <summary>
        /// Decodes a Hiton packet. Most fields are BCD bytes turned into digit text and then
        /// parsed, so the results depend on the current culture's date and number formats.
        /// </summary>
        private Boolean Razbor_Hiton(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            Boolean ok = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.GSMData = new GSM_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.Hiton;
            TerminalPaket.PakType = PaketType.PT_current;

            // The identifier is built from only two big-endian bytes, so it is at most 65535. It
            // is read outside the try block, so a packet shorter than 5 bytes throws to the caller
            // instead of returning false.
            TerminalPaket.TerminalInfo.IMEI = (data[3] * 256 + data[4]).ToString();
            String bcdText;
            Double latitude;
            Double longitude;
            Byte signalLevel;
            Double rawValue;
            Boolean bitSet;
            try
            {
                #region Year-Month-Day, Hour:Minutes:Seconds
                // Six BCD bytes are joined as "a.b.c d:e:f" and parsed with the current culture,
                // which decides the order of the date fields.
                bcdText = "";
                try
                {
                    bcdText = this.ConvertBCDtoStr(data[8]);
                    bcdText += ".";
                    bcdText += this.ConvertBCDtoStr(data[9]);
                    bcdText += ".";
                    bcdText += this.ConvertBCDtoStr(data[10]);
                    bcdText += " ";
                    bcdText += this.ConvertBCDtoStr(data[11]);
                    bcdText += ":";
                    bcdText += this.ConvertBCDtoStr(data[12]);
                    bcdText += ":";
                    bcdText += this.ConvertBCDtoStr(data[13]);
                    // A leading field that parses as zero is treated as "no time". Server UTC is
                    // used, but ok stays true and TimeSource is not set here, so the GPS-validity
                    // step below still labels the source.
                    if (int.Parse(bcdText.Substring(0, 2)) > 0)
                    {
                        TerminalPaket.Time = DateTime.Parse(bcdText);
                    }
                    else
                    {
                        TerminalPaket.Time = DateTime.Now.ToUniversalTime();

                    }
                }
                catch
                {
                    // A parse failure clears ok. That both makes the method return false and stops
                    // the later GPS-validity step from replacing the server time source set here.
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    ok = false;
                }

                #endregion

                #region Lat, Lon
                // The degree byte is read as a plain binary number, not BCD. The minutes are BCD,
                // with byte 15 as whole minutes and bytes 16-17 as fractional digits.
                latitude = data[14];
                bcdText = this.ConvertBCDtoStr(data[15]);
                // The current culture's currency decimal separator is inserted so that
                // Double.Parse, which also uses the current culture, reads it as a decimal point.
                // For example, BCD bytes giving "12", "34" and "56" produce 12.3456 minutes, and
                // with degree 55 the latitude is 55 + 12.3456/60 ≈ 55.2058.
                bcdText += CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += this.ConvertBCDtoStr(data[16]);
                bcdText += this.ConvertBCDtoStr(data[17]);
                // No hemisphere flag is applied, so latitude and longitude are always non-negative
                // here.
                latitude += Double.Parse(bcdText) / 60;
                TerminalPaket.GPSData.Latitude = latitude;

                longitude = data[18];
                bcdText = this.ConvertBCDtoStr(data[19]);
                bcdText += CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += this.ConvertBCDtoStr(data[20]);
                bcdText += this.ConvertBCDtoStr(data[21]);
                longitude += Double.Parse(bcdText) / 60;
                TerminalPaket.GPSData.Longitude = longitude;
                #endregion

                #region Скорость и Напрвление и время
                // Speed and direction each join two BCD bytes and put the decimal separator after
                // the third character. For example, "0123" becomes "012.3", which is 12.3.
                bcdText = this.ConvertBCDtoStr(data[22]);
                bcdText += this.ConvertBCDtoStr(data[23]);
                bcdText = bcdText.Insert(3, CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Speed = Double.Parse(bcdText);

                bcdText = this.ConvertBCDtoStr(data[24]);
                bcdText += this.ConvertBCDtoStr(data[25]);
                bcdText = bcdText.Insert(3, CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Direction = Double.Parse(bcdText);

                // 0x41 is ASCII 'A'. Any other byte marks the fix as invalid.
                if (data[26] == 0x41)
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                // The time source is set from the GPS fix only when the date was decoded without
                // error. A failed date keeps the server source.
                if (ok)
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

                #endregion

                #region GSM
                // The signal level is the top five bits of byte 27, so the result is between 0 and
                // 31 and is scaled to a percentage.
                signalLevel = (Byte)(data[27] >> 3);
                if ((signalLevel > 31))
                    TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                else
                    TerminalPaket.GSMData._GSMStrength = signalLevel * 100.0 / 31;
                #endregion

                #region Inputs, Outputs, Powers
                // External power is a little-endian 16-bit value in 1/32 units, so 384 becomes
                // 12.0.
                rawValue = (Double)(data[30] + data[31] * 256);
                TerminalPaket.TerminalInfo.ExtPower = rawValue / 32;

                //Binary imputs state
                bitSet = false;
                // Only bits 0 and 1 of byte 32 are read, as inputs 1 and 2.
                if ((data[32] & 0x01) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, bitSet));

                if ((data[32] & 0x02) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, bitSet));

                //Analog imputs state
                rawValue = (Double)(data[33] + data[34] * 256);
                // Analog channels are added in the order 4, 5, 1, 2, 3, so list position does not
                // match channel number. Channels 4 and 5 come from bytes 33-36 and channels 1-3
                // from bytes 41-46, all little-endian in 1/32 units.
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, rawValue / 32));

                rawValue = (Double)(data[35] + data[36] * 256);
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(5, rawValue / 32));

                rawValue = (Double)(data[41] + data[42] * 256);
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, rawValue / 32));

                rawValue = (Double)(data[43] + data[44] * 256);
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, rawValue / 32));

                rawValue = (Double)(data[45] + data[46] * 256);
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, rawValue / 32));

                //Binary outputs state
                bitSet = false;
                // The low four bits of byte 37 become outputs 1 to 4.
                if ((data[37] & 0x01) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(1, bitSet));

                if ((data[37] & 0x02) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(2, bitSet));

                if ((data[37] & 0x04) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(3, bitSet));

                if ((data[37] & 0x08) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(4, bitSet));

                #endregion

                #region NCell Id

                // The network code is the digits of bytes 38 and 39 plus the first character of
                // byte 40's digits. If that text is not a valid integer, the code falls back to 0.
                bcdText = this.ConvertBCDtoStr(data[38]) + this.ConvertBCDtoStr(data[39]) + this.ConvertBCDtoStr(data[40]).Substring(0, 1);
                if (!Int32.TryParse(bcdText, out TerminalPaket.GSMData.NetworkCode))
                    TerminalPaket.GSMData.NetworkCode = 0;

                // The second character of byte 40's digits is the SIM number, and 0 is stored if
                // it is not a digit. If the BCD text is shorter than two characters, Substring
                // throws and the outer catch reports it.
                bcdText = this.ConvertBCDtoStr(data[40]).Substring(1, 1);
                if (!Int32.TryParse(bcdText, out TerminalPaket.GSMData.NumberSIM))
                    TerminalPaket.GSMData.NumberSIM = 0;

                #endregion
            }
            catch (Exception e)
            {
                ok = false;
                goErrorEvent(e);
            }

            return ok;
        }
        /// <summary>
        /// Decodes a NUC51 packet. Every multi-byte integer is little-endian, and the position
        /// fields are four-byte floats, so the packet must hold at least 65 bytes, through the
        /// satellite count at byte 64.
        /// </summary>
        private Boolean Razbor_NUC51(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            Boolean ok = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.NUC51;
            TerminalPaket.PakType = PaketType.PT_current;
            // The identifier comes from bytes 0-1 in little-endian order and is read before the
            // try block, so a packet shorter than 2 bytes throws to the caller.
            TerminalPaket.TerminalInfo.IMEI = (data[1] * 256 + data[0]).ToString();
            String dateText;
            Int32 Temp;
            String dateDigits;
            Double millivolts;
            Boolean bitSet;
            Int32 statusWord;
            try
            {
                #region Year-Month-Day, Hour:Minutes:Seconds
                dateText = "";
                try
                {
                    // Bytes 36-39 hold the date as a decimal number whose digits are split into
                    // three two-digit groups.
                    Temp = data[36] + data[37] * 256 + data[38] * 256 * 256 + data[39] * 256 * 256 * 256;
                    dateDigits = Temp.ToString();
                    // Only one zero is prepended, so a five-digit value such as 10524 becomes
                    // "010524" and then "01.05.24". Four or fewer digits still fail at
                    // Substring(4, 2) and fall into the catch.
                    if (dateDigits.Length < 6) dateDigits = "0" + dateDigits;
                    dateText = dateDigits.Substring(0, 2);
                    dateText += ".";
                    dateText += dateDigits.Substring(2, 2);
                    dateText += ".";
                    dateText += dateDigits.Substring(4, 2);

                    // Bytes 32-35 hold seconds since midnight and are added to the parsed date.
                    // For example, 3661 gives 01:01:01.
                    Temp = data[32] + data[33] * 256 + data[34] * 256 * 256 + data[35] * 256 * 256 * 256;

                    // DateTime.Parse uses the current culture, which decides which group is read
                    // as day, month or year.
                    TerminalPaket.Time = DateTime.Parse(dateText);
                    TerminalPaket.Time = TerminalPaket.Time.AddSeconds(Temp);
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    ok = false;
                }
                #endregion

                // BitConverter.ToSingle reads the bytes in the machine's byte order. The layout
                // is: latitude at 40, longitude at 44, altitude at 48, speed at 52, direction at
                // 56 and HDOP at 60.
                TerminalPaket.GPSData.Latitude = BitConverter.ToSingle(new Byte[4] { data[40], data[41], data[42], data[43] }, 0);
                TerminalPaket.GPSData.Longitude = BitConverter.ToSingle(new Byte[4] { data[44], data[45], data[46], data[47] }, 0);
                TerminalPaket.GPSData.Speed = BitConverter.ToSingle(new Byte[4] { data[52], data[53], data[54], data[55] }, 0);
                TerminalPaket.GPSData.Direction = BitConverter.ToSingle(new Byte[4] { data[56], data[57], data[58], data[59] }, 0);
                TerminalPaket.GPSData.Altitude = BitConverter.ToSingle(new Byte[4] { data[48], data[49], data[50], data[51] }, 0);

                // A zero in byte 31 means a valid fix, and any non-zero value means invalid.
                if (data[31] == 0)
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                // As in the Hiton decoder, the time source follows the fix only when the date
                // decoded cleanly.
                if (ok)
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

                TerminalPaket.GPSData.TrackedSatellites = data[64];
                TerminalPaket.GPSData.HDOP = BitConverter.ToSingle(new Byte[4] { data[60], data[61], data[62], data[63] }, 0);

                #region Powers
                // Both supply voltages are little-endian millivolts: internal power at bytes 29-30
                // and external at 27-28. For example, 12500 becomes 12.5 V.
                millivolts = (Double)(data[29] + data[30] * 256);
                TerminalPaket.TerminalInfo.IntPower = millivolts / 1000;

                millivolts = (Double)(data[27] + data[28] * 256);
                TerminalPaket.TerminalInfo.ExtPower = millivolts / 1000;
                #endregion

                #region Outputs

                bitSet = false;
                // Bits 0 to 5 of byte 26 become outputs 1 to 6. Bits 6 and 7 are not read.
                if ((data[26] & 0x01) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(1, bitSet));

                bitSet = false;
                if ((data[26] & 0x02) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(2, bitSet));

                bitSet = false;
                if ((data[26] & 0x04) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(3, bitSet));

                bitSet = false;
                if ((data[26] & 0x08) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(4, bitSet));

                bitSet = false;
                if ((data[26] & 0x10) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(5, bitSet));

                bitSet = false;
                if ((data[26] & 0x20) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(6, bitSet));
                #endregion

                #region Analog Inputs 1-6
                // The analog channels run backwards through the packet: channel 1 is at bytes
                // 24-25 and channel 6 at bytes 14-15, each in millivolts converted to volts.
                millivolts = data[24] + data[25] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, millivolts / 1000));

                millivolts = data[22] + data[23] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, millivolts / 1000));

                millivolts = data[20] + data[21] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, millivolts / 1000));

                millivolts = data[18] + data[19] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, millivolts / 1000));

                millivolts = data[16] + data[17] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(5, millivolts / 1000));

                millivolts = data[14] + data[15] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(6, millivolts / 1000));
                #endregion

                #region Inputs 1-5
                // Bytes 8-9 form a little-endian status word that carries restart flags, digital
                // inputs and two event flags.
                statusWord = data[8] + data[9] * 256;
                // Any of the low three bits marks a restart. The flag is only ever set to true
                // here, never cleared.
                if ((statusWord & 0x07) > 0) TerminalPaket.TerminalInfo.Restarted = true;

                bitSet = false;
                // Bits 8 to 12 (0x100 to 0x1000) become inputs 1 to 5.
                if ((statusWord & 0x100) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, bitSet));

                bitSet = false;
                if ((statusWord & 0x200) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, bitSet));

                bitSet = false;
                if ((statusWord & 0x400) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(3, bitSet));

                bitSet = false;
                if ((statusWord & 0x800) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(4, bitSet));

                bitSet = false;
                if ((statusWord & 0x1000) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(5, bitSet));

                // Bit 13 sets ActionNumber to 1 and bit 14 sets CaseOpen to 1. When the bits are
                // clear, both keep their defaults.
                if ((statusWord & 0x2000) > 0) TerminalPaket.TerminalInfo.ActionNumber = 1;
                if ((statusWord & 0x4000) > 0) TerminalPaket.TerminalInfo.CaseOpen = 1;
                #endregion
            }
            catch (Exception e)
            {
                // Exceptions from the position, power or I/O sections land here. A date error
                // alone is handled by the inner catch and does not reach this point.
                ok = false;
                goErrorEvent(e);
            }

            return ok;
        }

        /// <summary>
        /// Decodes a 2B packet using the same offsets, scaling and fallbacks as Razbor_NUC51; only
        /// the protocol tag differs.
        /// </summary>
        private Boolean Razbor_2B(Byte[] data, out Terminal_Paket TerminalPaket)
        {
            Boolean ok = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.t2B;
            TerminalPaket.PakType = PaketType.PT_current;
            // The identifier is little-endian from bytes 0-1 and is read outside the try block, so
            // a very short packet throws to the caller.
            TerminalPaket.TerminalInfo.IMEI = (data[1] * 256 + data[0]).ToString();
            String dateText;
            Int32 Temp;
            String dateDigits;
            Double millivolts;
            Boolean bitSet;
            Int32 statusWord;
            try
            {
                #region Year-Month-Day, Hour:Minutes:Seconds
                dateText = "";
                try
                {
                    // The date digits come from bytes 36-39 and the seconds since midnight from
                    // bytes 32-35. Both are parsed with the current culture.
                    Temp = data[36] + data[37] * 256 + data[38] * 256 * 256 + data[39] * 256 * 256 * 256;
                    dateDigits = Temp.ToString();
                    if (dateDigits.Length < 6) dateDigits = "0" + dateDigits;
                    dateText = dateDigits.Substring(0, 2);
                    dateText += ".";
                    dateText += dateDigits.Substring(2, 2);
                    dateText += ".";
                    dateText += dateDigits.Substring(4, 2);

                    Temp = data[32] + data[33] * 256 + data[34] * 256 * 256 + data[35] * 256 * 256 * 256;

                    TerminalPaket.Time = DateTime.Parse(dateText);
                    TerminalPaket.Time = TerminalPaket.Time.AddSeconds(Temp);
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    ok = false;
                }
                #endregion

                // The floats are read in machine byte order from offsets 40 to 63: latitude,
                // longitude, altitude, speed, direction, then HDOP.
                TerminalPaket.GPSData.Latitude = BitConverter.ToSingle(new Byte[4] { data[40], data[41], data[42], data[43] }, 0);
                TerminalPaket.GPSData.Longitude = BitConverter.ToSingle(new Byte[4] { data[44], data[45], data[46], data[47] }, 0);
                TerminalPaket.GPSData.Speed = BitConverter.ToSingle(new Byte[4] { data[52], data[53], data[54], data[55] }, 0);
                TerminalPaket.GPSData.Direction = BitConverter.ToSingle(new Byte[4] { data[56], data[57], data[58], data[59] }, 0);
                TerminalPaket.GPSData.Altitude = BitConverter.ToSingle(new Byte[4] { data[48], data[49], data[50], data[51] }, 0);

                // A zero status byte at offset 31 marks the fix as valid.
                if (data[31] == 0)
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else
                    TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                // A failed date keeps the server time source, because ok was cleared in the catch
                // above.
                if (ok)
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

                TerminalPaket.GPSData.TrackedSatellites = data[64];
                TerminalPaket.GPSData.HDOP = BitConverter.ToSingle(new Byte[4] { data[60], data[61], data[62], data[63] }, 0);

                #region Powers
                // The supply voltages are little-endian millivolts divided by 1000 to give volts.
                millivolts = (Double)(data[29] + data[30] * 256);
                TerminalPaket.TerminalInfo.IntPower = millivolts / 1000;

                millivolts = (Double)(data[27] + data[28] * 256);
                TerminalPaket.TerminalInfo.ExtPower = millivolts / 1000;
                #endregion

                #region Outputs

                bitSet = false;
                // Bits 0 to 5 of byte 26 map to outputs 1 to 6, added in that order.
                if ((data[26] & 0x01) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(1, bitSet));

                bitSet = false;
                if ((data[26] & 0x02) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(2, bitSet));

                bitSet = false;
                if ((data[26] & 0x04) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(3, bitSet));

                bitSet = false;
                if ((data[26] & 0x08) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(4, bitSet));

                bitSet = false;
                if ((data[26] & 0x10) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(5, bitSet));

                bitSet = false;
                if ((data[26] & 0x20) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(6, bitSet));
                #endregion

                #region Analog Inputs 1-6
                // The analog channels are read from bytes 24 down to 14, two bytes each, converted
                // from millivolts to volts.
                millivolts = data[24] + data[25] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, millivolts / 1000));

                millivolts = data[22] + data[23] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, millivolts / 1000));

                millivolts = data[20] + data[21] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, millivolts / 1000));

                millivolts = data[18] + data[19] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(4, millivolts / 1000));

                millivolts = data[16] + data[17] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(5, millivolts / 1000));

                millivolts = data[14] + data[15] * 256;
                TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(6, millivolts / 1000));
                #endregion

                #region Inputs 1-5
                // The status word layout matches NUC51: the low three bits mark a restart, and
                // bits 8 to 12 are inputs 1 to 5.
                statusWord = data[8] + data[9] * 256;
                if ((statusWord & 0x07) > 0) TerminalPaket.TerminalInfo.Restarted = true;

                bitSet = false;
                if ((statusWord & 0x100) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, bitSet));

                bitSet = false;
                if ((statusWord & 0x200) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, bitSet));

                bitSet = false;
                if ((statusWord & 0x400) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(3, bitSet));

                bitSet = false;
                if ((statusWord & 0x800) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(4, bitSet));

                bitSet = false;
                if ((statusWord & 0x1000) > 0) bitSet = true; else bitSet = false;
                TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(5, bitSet));

                // These event flags are set only when their bit is present. Otherwise the packet's
                // defaults stay in place.
                if ((statusWord & 0x2000) > 0) TerminalPaket.TerminalInfo.ActionNumber = 1;
                if ((statusWord & 0x4000) > 0) TerminalPaket.TerminalInfo.CaseOpen = 1;
                #endregion
            }
            catch (Exception e)
            {
                // The partly decoded packet is still returned through the out parameter, together
                // with false.
                ok = false;
                goErrorEvent(e);
            }

            return ok;
        }
        #endregion

    }
}
