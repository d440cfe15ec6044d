/*
 * Four private parsers turn one raw text message from a tracker into a new Terminal_Paket, and
 * each handles a different comma- or pipe-separated layout. Each one maps the bytes to characters
 * and splits them on the separator. It then reads values from fixed field positions into the
 * packet's GPS, I/O, GSM and terminal-info parts. A timestamp that cannot be built falls back to
 * the server's UTC clock and makes the result false, but parsing goes on. Any other exception is
 * passed to goErrorEvent and ends parsing with false, so the out packet can come back partly
 * filled.
 */
using System;
using System.Net.Sockets;
using System.Globalization;

namespace LanviNo
{
    /// <summary>
    /// Класс приема и обработки данных от терминала.
    /// </summary>
    public partial class LanviNo
    {
        /// <summary>
        /// Handles the TK102 layout, in which the first field holds a five-character prefix
        /// followed by the IMEI, and the date, time and coordinates sit at fixed comma positions.
        /// </summary>
        private bool Razbor_TK102(byte[] data, out Terminal_Paket TerminalPaket)
        {
            // Stays true unless the time block or the outer catch clears it, so a false result can
            // still come with usable coordinates.
            bool rez = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.TK102;
            try
            {
                string mess = "";
                // Convert.ToChar maps each byte to the character with the same code, so the
                // message is read as single-byte text with no decoding.
                for (int i = 0; i < data.Length; i++)
                {
                    mess += Convert.ToChar(data[i]);
                }

                string[] split;
                split = mess.Split(',');

                // Everything after the first five characters of field 0 is kept as the IMEI, and a
                // field shorter than five characters throws into the outer catch.
                TerminalPaket.TerminalInfo.IMEI = split[0].Substring(5);

                TerminalPaket.PakType = PaketType.PT_current;

                if (split[6] == "A") TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                // An "A" status in field 6 marks the fix valid, so the packet time counts as GPS
                // time; any other value leaves the time source on the server.
                if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                {
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                else TerminalPaket.TimeSource = Time_Source.TS_server;

                try
                {
                    string mytime = "";
                    // Field 2 begins with a YYMMDD date that is rebuilt as "DD.MM.YY" and joined
                    // to hh:mm:ss from field 5. For example, "240315…" with "123045.000" gives
                    // "15.03.24 12:30:45", which DateTime.Parse reads under the current culture.
                    mytime = split[2].Substring(4, 2) + "." + split[2].Substring(2, 2) + "." + split[2].Substring(0, 2) + " " + split[5].Substring(0, 2) + ":" + split[5].Substring(2, 2) + ":" + split[5].Substring(4, 2);
                    // A "00" day cannot be a real date, so the packet is stamped with the current
                    // UTC time.
                    if (int.Parse(mytime.Substring(0, 2)) > 0)
                        TerminalPaket.Time = DateTime.Parse(mytime);
                    else
                        TerminalPaket.Time = DateTime.Now.ToUniversalTime();

                    // When the parsed time is more than 30 minutes from the server's UTC time, a
                    // second guess is tried. It takes hours and minutes from characters 6–9 of
                    // field 2 and keeps the seconds from field 5.
                    if (Math.Abs((DateTime.Now.ToUniversalTime() - TerminalPaket.Time).TotalMinutes) > 30)
                    {
                        try
                        {
                            mytime = split[2].Substring(4, 2) + "." + split[2].Substring(2, 2) + "." + split[2].Substring(0, 2) + " " + split[2].Substring(6, 2) + ":" + split[2].Substring(8, 2) + ":" + split[5].Substring(4, 2);
                            if (int.Parse(mytime.Substring(0, 2)) > 0)
                                TerminalPaket.Time = DateTime.Parse(mytime);
                            // If the second guess is still more than 30 minutes off, the server
                            // time is used. The time source stays as set above.
                            if (Math.Abs((DateTime.Now.ToUniversalTime() - TerminalPaket.Time).TotalMinutes) > 30)
                                TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                        }
                        catch { }
                    }
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    rez = false;
                }
                // Longitude arrives as dddmm.mmmm, and the decimal point is replaced with the
                // current culture's separator so that double.Parse accepts it. For example,
                // "03730.1234" gives 37 + 30.1234/60 ≈ 37.50206.
                if (split[9].Length > 2)
                    TerminalPaket.GPSData.Longitude = int.Parse(split[9].Substring(0, 3)) + double.Parse(split[9].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[9].Substring(6, 4)) / 60;
                else TerminalPaket.GPSData.Longitude = 0;
                // A "W" hemisphere turns the longitude negative.
                if (split[10] == "W")
                    TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * -1;
                // Latitude uses ddmm.mmmm, so "5545.5000" gives 55 + 45.5/60 ≈ 55.75833. A field
                // of two characters or fewer gives 0.
                if (split[7].Length > 2)
                    TerminalPaket.GPSData.Latitude = int.Parse(split[7].Substring(0, 2)) + double.Parse(split[7].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[7].Substring(5, 4)) / 60;
                else TerminalPaket.GPSData.Latitude = 0;
                // An "S" hemisphere turns the latitude negative.
                if (split[8] == "S")
                    TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * -1;
                // Speed arrives in knots and is converted to km/h, so 10 knots becomes 18.52.
                TerminalPaket.GPSData.Speed = double.Parse(split[11], cult.NumberFormat) * 1.852;

            }
            catch (Exception ex)
            {
                rez = false;
                goErrorEvent(ex);
            }

            return rez;
        }

        /// <summary>
        /// Handles a longer TK102 variant built around a GPRMC sentence, with the IMEI in a later
        /// "imei:" field. It returns false early, without calling goErrorEvent, when the message is
        /// not GPRMC or has no IMEI.
        /// </summary>
        private bool Razbor_TK102v2(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool rez = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.TK102;
            try
            {
                string mess = "";
                for (int i = 0; i < data.Length; i++)
                {
                    mess += Convert.ToChar(data[i]);
                }

                string[] split;
                split = mess.Split(',');
                // Only messages whose third field contains "GPRMC" are accepted. A message with
                // fewer than three fields throws and is reported through goErrorEvent instead.
                if (!split[2].Contains("GPRMC"))
                    return false;
                // The IMEI field can be at index 16 or 17, and the first five characters of that
                // field are dropped. When neither index holds the field, the IMEI stays as
                // constructed and the packet is rejected if it is empty.
                if(split[16].Contains("imei"))
                    TerminalPaket.TerminalInfo.IMEI = split[16].Substring(5);
                else
                    if (split[17].Contains("imei"))
                        TerminalPaket.TerminalInfo.IMEI = split[17].Substring(5);
                if (TerminalPaket.TerminalInfo.IMEI == "")
                    return false;

                TerminalPaket.PakType = PaketType.PT_current;

                // Field 4 carries the fix status, with "A" meaning valid.
                if (split[4] == "A") TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                {
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                else TerminalPaket.TimeSource = Time_Source.TS_server;

                try
                {
                    string mytime = "";
                    // Field 11 already holds DDMMYY, so it is copied as "DD.MM.YY" without
                    // reordering, and the time comes from field 3 as hhmmss. This layout has no
                    // 30-minute check.
                    mytime = split[11].Substring(0, 2) + "." + split[11].Substring(2, 2) + "." + split[11].Substring(4, 2) + " " + split[3].Substring(0, 2) + ":" + split[3].Substring(2, 2) + ":" + split[3].Substring(4, 2);
                    if (int.Parse(mytime.Substring(0, 2)) > 0)
                        TerminalPaket.Time = DateTime.Parse(mytime);
                    else
                        TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    rez = false;
                }
                // The coordinate arithmetic matches the first TK102 layout, with longitude in
                // fields 7/8 and latitude in fields 5/6.
                if (split[7].Length > 2)
                    TerminalPaket.GPSData.Longitude = int.Parse(split[7].Substring(0, 3)) + double.Parse(split[7].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[7].Substring(6, 4)) / 60;
                else TerminalPaket.GPSData.Longitude = 0;
                if (split[8] == "W")
                    TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * -1;
                if (split[5].Length > 2)
                    TerminalPaket.GPSData.Latitude = int.Parse(split[5].Substring(0, 2)) + double.Parse(split[5].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[5].Substring(5, 4)) / 60;
                else TerminalPaket.GPSData.Latitude = 0;
                if (split[6] == "S")
                    TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * -1;
                // Speed in knots and the course are read only when present. An empty field leaves
                // the packet's existing value untouched.
                if (split[9].Length > 0)
                    TerminalPaket.GPSData.Speed = double.Parse(split[9], cult.NumberFormat) * 1.852;
                if (split[10].Length > 0)
                    TerminalPaket.GPSData.Direction = double.Parse(split[10], cult.NumberFormat);
                // The last status letter is turned into a fixed satellite count, 4 for "L" and 7
                // for "F". Any other letter leaves the count unchanged.
                if (split[15] == "L") TerminalPaket.GPSData.TrackedSatellites = 4;
                if (split[15] == "F") TerminalPaket.GPSData.TrackedSatellites = 7;

            }
            catch (Exception ex)
            {
                rez = false;
                goErrorEvent(ex);
            }

            return rez;
        }

        /// <summary>
        /// Обработка сообщения AVL формата.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="TerminalPaket"></param>
        /// <returns></returns>
        private bool Razbor_AVL(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool rez = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.AVL;
            try
            {
                string mess = "";
                // The last two bytes are left out of the text.
                for (int i = 0; i < data.Length - 2; i++)
                {
                    mess += Convert.ToChar(data[i]);
                }

                string[] spl;
                string[] split;
                string mytime;
                double GSMlevel, AllProbeg;
                Extends GPS_Extend;

                // The top level splits on '|'. Field 0 holds a four-character prefix and the IMEI,
                // and field 1 holds the action code and the NMEA-style data.
                spl = mess.Split('|');
                TerminalPaket.TerminalInfo.IMEI = spl[0].Substring(4);

                TerminalPaket.PakType = PaketType.PT_current;

                // The first two characters of field 1 are read as a hexadecimal byte, so "0A"
                // gives action number 10.
                TerminalPaket.TerminalInfo.ActionNumber = Convert.ToByte(spl[1].Substring(0, 2), 16);

                // The rest of field 1 is split on commas. Sub-field 1 is hhmmss, 2 is the status,
                // 3/4 are latitude, 5/6 are longitude, 7 is speed, 8 is course and 9 is DDMMYY.
                split = spl[1].Substring(2).Split(',');

                if (split[2] == "A") TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;

                if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                {
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }
                else TerminalPaket.TimeSource = Time_Source.TS_server;

                try
                {
                    mytime = "";
                    // For example, date "150324" and time "123045" give "15.03.24 12:30:45", and a
                    // "00" day falls back to the server time.
                    mytime = split[9].Substring(0, 2) + "." + split[9].Substring(2, 2) + "." + split[9].Substring(4, 2) + " " + split[1].Substring(0, 2) + ":" + split[1].Substring(2, 2) + ":" + split[1].Substring(4, 2);
                    if(int.Parse(mytime.Substring(0, 2)) > 0)
                        TerminalPaket.Time = DateTime.Parse(mytime);
                    else
                        TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    rez = false;
                }
                if (split[5].Length > 2)
                    TerminalPaket.GPSData.Longitude = int.Parse(split[5].Substring(0, 3)) + double.Parse(split[5].Substring(3, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[5].Substring(6, 4)) / 60;
                else TerminalPaket.GPSData.Longitude = 0;
                if (split[6] == "W")
                    TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * -1;
                if (split[3].Length > 2)
                    TerminalPaket.GPSData.Latitude = int.Parse(split[3].Substring(0, 2)) + double.Parse(split[3].Substring(2, 2) + CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + split[3].Substring(5, 4)) / 60;
                else TerminalPaket.GPSData.Latitude = 0;
                if (split[4] == "S")
                    TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * -1;
                if (split[7].Length > 0)
                    TerminalPaket.GPSData.Speed = double.Parse(split[7], cult.NumberFormat) * 1.852;
                else TerminalPaket.GPSData.Speed = 0;
                if (split[8].Length > 0)
                    TerminalPaket.GPSData.Direction = double.Parse(split[8], cult.NumberFormat);
                else TerminalPaket.GPSData.Direction = 0;
                // The pipe fields 2–4 hold the PDOP, HDOP and VDOP, and each is skipped when
                // empty.
                if (spl[2].Length > 0)
                    TerminalPaket.GPSData.PDOP = double.Parse(spl[2], cult.NumberFormat);
                if (spl[3].Length > 0)
                    TerminalPaket.GPSData.HDOP = double.Parse(spl[3], cult.NumberFormat);
                if (spl[4].Length > 0)
                    TerminalPaket.GPSData.VDOP = double.Parse(spl[4], cult.NumberFormat);

                // Characters 0–5 of the status string map, in order, to inputs 5, 6, 1, 2, 3 and
                // 4, and only the non-'0' ones are added. A status string shorter than 11
                // characters throws into the outer catch.
                if (spl[5][0] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(5, true));
                if (spl[5][1] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(6, true));
                if (spl[5][2] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(1, true));
                if (spl[5][3] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(2, true));
                if (spl[5][4] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(3, true));
                if (spl[5][5] != '0') TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(4, true));

                // Characters 8–10 become outputs 1–3, again only when set. Characters 6 and 7 are
                // not read.
                if (spl[5][8] != '0') TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(1, true));
                if (spl[5][9] != '0') TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(2, true));
                if (spl[5][10] != '0') TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(3, true));

                try
                {
                    mytime = "";
                    // The terminal's own clock arrives as yyyyMMddHHmmss and is rebuilt as
                    // "yyyy.MM.dd HH:mm:ss". Any failure leaves TerminalTime unset and does not
                    // change the result.
                    mytime = spl[6].Substring(0, 4) + "." + spl[6].Substring(4, 2) + "." + spl[6].Substring(6, 2) + " " + spl[6].Substring(8, 2) + ":" + spl[6].Substring(10, 2) + ":" + spl[6].Substring(12, 2);
                    if (int.Parse(mytime.Substring(0, 2)) > 0)
                        TerminalPaket.TerminalInfo.TerminalTime = DateTime.Parse(mytime);
                }
                catch { }

                // A power field of eight characters splits into internal voltage (characters 1–3)
                // and external voltage (characters 4–7), each in hundredths. For example,
                // "04121250" gives 4.12 and 12.50.
                if (spl[7].Length == 8)
                {
                    TerminalPaket.TerminalInfo.IntPower = double.Parse(spl[7].Substring(1, 3), cult.NumberFormat) / 100;
                    TerminalPaket.TerminalInfo.ExtPower = double.Parse(spl[7].Substring(4, 4), cult.NumberFormat) / 100;
                }
                if (spl[8].Length == 8)
                {
                    // An eight-character analog field holds two four-digit values in hundredths,
                    // so "01230456" gives input 1 = 12.3 and input 2 = 4.56.
                    TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, double.Parse(spl[8].Substring(0, 4), cult.NumberFormat) / 100));
                    TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, double.Parse(spl[8].Substring(4, 4), cult.NumberFormat) / 100));
                }
                if (spl[9].Length == 8)
                {
                    TerminalPaket.GSMData = new GSM_Data();
                    // LAC and CellID are each two hexadecimal bytes, read high byte first. For
                    // example, "1A2B00FF" gives LAC 26*256+43 = 6699 and CellID 255.
                    TerminalPaket.GSMData.LAC = Convert.ToByte(spl[9].Substring(0, 2), 16) * 256 + Convert.ToByte(spl[9].Substring(2, 2), 16);
                    TerminalPaket.GSMData.CellID = Convert.ToByte(spl[9].Substring(4, 2), 16) * 256 + Convert.ToByte(spl[9].Substring(6, 2), 16);
                }

                if (spl[10].Length == 4)
                { //lvl GPRS from -99 to +199
                    // The last three characters hold the level in tenths, and the first character
                    // selects the range. "-235" gives -23.5 and "1050" gives 105.0, while any
                    // other first character keeps the plain value.
                    GSMlevel = double.Parse(spl[10].Substring(1, 3), cult.NumberFormat) / 10;
                    if (spl[10][0] == '1') GSMlevel = GSMlevel + 100;
                    if (spl[10][0] == '-') GSMlevel = GSMlevel * -1;
                    // A level of zero is treated as absent, and a non-zero level is stored as
                    // analog input 3.
                    if (GSMlevel != 0)
                        TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(3, GSMlevel));
                }
                if (spl[11].Length > 0)
                {
                    // Total mileage is attached as an ET_Probeg extension only when it is
                    // positive. Otherwise ExtendedData is left as it was.
                    AllProbeg = double.Parse(spl[11], cult.NumberFormat);
                    if (AllProbeg > 0)
                    {
                        TerminalPaket.ExtendedData = new Extended_Data();
                        GPS_Extend = new Extends_Probeg();
                        GPS_Extend.Extend_Type = ExtendType.ET_Probeg;
                        ((Extends_Probeg)GPS_Extend).AllProbeg = AllProbeg;
                        TerminalPaket.ExtendedData.Add(GPS_Extend);
                    }
                }

            }
            catch(Exception ex)
            {
                rez = false;
                goErrorEvent(ex);
            }
            return rez;
        }

        /// <summary>
        /// Обработка посылки с терминала стандарта ITx8.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="TerminalPaket"></param>
        /// <returns></returns>
        private bool Razbor_ITx8(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool rez = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.ITx8;
            try
            {
                string mess = "";
                for (int i = 0; i < data.Length; i++)
                {
                    mess += Convert.ToChar(data[i]);
                }

                string[] split;
                split = mess.Split(',');

                // Field 0 is the IMEI as it stands, with no prefix to strip.
                TerminalPaket.TerminalInfo.IMEI = split[0];

                TerminalPaket.PakType = PaketType.PT_current;

                // Action number 1 marks a stored black-box record rather than a current one. A
                // non-numeric field throws into the outer catch.
                TerminalPaket.TerminalInfo.ActionNumber = int.Parse(split[8]);
                if (TerminalPaket.TerminalInfo.ActionNumber == 1)
                    TerminalPaket.PakType = PaketType.PT_BlackBox;

                try
                {
                    string mytime = "";
                    // Field 1 is yyyyMMddHHmmss. There is no zero-date check here, and when
                    // parsing succeeds the time source is not set in this method.
                    mytime = split[1].Substring(0, 4) + "." + split[1].Substring(4, 2) + "." + split[1].Substring(6, 2) + " " + split[1].Substring(8, 2) + ":" + split[1].Substring(10, 2) + ":" + split[1].Substring(12, 2);
                    TerminalPaket.Time = DateTime.Parse(mytime);
                }
                catch
                {
                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    rez = false;
                }
                // Longitude (field 2) and latitude (field 3) are parsed directly, with no minutes
                // conversion and no hemisphere letters, and each becomes 0 when two characters or
                // fewer.
                if (split[2].Length > 2)
                    TerminalPaket.GPSData.Longitude = double.Parse(split[2], cult.NumberFormat);
                else TerminalPaket.GPSData.Longitude = 0;
                if (split[3].Length > 2)
                    TerminalPaket.GPSData.Latitude = double.Parse(split[3], cult.NumberFormat);
                else TerminalPaket.GPSData.Latitude = 0;
                TerminalPaket.GPSData.Altitude = double.Parse(split[6], cult.NumberFormat);

                // Speed is taken as sent, with no knot conversion, unlike the other three layouts.
                TerminalPaket.GPSData.Speed = double.Parse(split[4], cult.NumberFormat);
                TerminalPaket.GPSData.Direction = double.Parse(split[5], cult.NumberFormat);
                if (split[7].Length > 0)
                {
                    TerminalPaket.GPSData.TrackedSatellites = byte.Parse(split[7]);
                }
                else
                {
                    TerminalPaket.GPSData.TrackedSatellites = 0;
                }

                // The fix counts as valid, with GPS time, only when at least three satellites are
                // tracked. Below that, the state and time source are not set here.
                if (TerminalPaket.GPSData.TrackedSatellites >= 3)
                {
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                }

                string b1 = "";
                byte b;
                // The input mask is written as eight binary digits, and the loop walks them from
                // the right. For example, 5 gives "00000101", so input 1 and input 3 are true and
                // inputs 2 and 4–8 are false. All eight inputs are always added.
                b = byte.Parse(split[9]);
                b1 = Convert.ToString(b, 2);
                while (b1.Length < 8)
                {
                    b1 = "0" + b1;
                }
                int k = 1;
                for (int i = 7; i >= 0; i--)
                {
                    DigitUnitsData d = new DigitUnitsData(k++, b1[i] == '1' ? true : false);
                    TerminalPaket.IOData.Inputs.Add(d);
                }
                b1 = "";
                // The output mask in field 10 is expanded the same way, giving outputs 1–8 with
                // bit 0 as output 1.
                b = byte.Parse(split[10]);
                b1 = Convert.ToString(b, 2);
                while (b1.Length < 8)
                {
                    b1 = "0" + b1;
                }
                k = 1;
                for (int i = 7; i >= 0; i--)
                {
                    DigitUnitsData d = new DigitUnitsData(k++, b1[i] == '1' ? true : false);
                    TerminalPaket.IOData.Outputs.Add(d);
                }

                double d1, d2;
                // The two analog values are added only when positive, so a reading of zero or
                // below is dropped rather than stored.
                d1 = double.Parse(split[11], cult.NumberFormat);
                if (d1 > 0)
                    TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(1, d1));

                d2 = double.Parse(split[12], cult.NumberFormat);
                if (d2 > 0)
                    TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(2, d2));

            }
            catch (Exception ex)
            {
                rez = false;
                goErrorEvent(ex);
            }

            return rez;
        }
    }
}
