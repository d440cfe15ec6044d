/*
 * Decodes binary tracker packets into Terminal_Paket objects, and rewrites fields inside raw
 * packets before they are forwarded. Razbor_Fort300v1 and Razbor_AT300v1 read fixed byte offsets.
 * Almost every field is packed BCD, and ConvertBCDtoStr turns it into decimal text that
 * double.Parse and byte.Parse then read. TranZcoding works the other way: it uses ConvertStrtoBCD
 * to write a new latitude and longitude into the same offsets the Fort parser reads.
 * TranzCodingCounter finds or appends a 0x1E counter tag after byte 55. Both rewriters take the
 * array by ref, and TranzCodingCounter may replace it with a larger copy.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace LanviNo
{
    public partial class LanviNo
    {
        //////////////////////////////////////////////////////////////////////////
        // парсинг посылки
        //
        // TR100_1_3_24, FORT-100x
        public bool Razbor_Fort300v1(byte[] data, out Terminal_Paket TerminalPaket)
        {

            // res starts true and is cleared by a failed date parse or by any exception, so a
            // false result can still come with a partly filled packet.
            bool res = true;
            TerminalPaket = null;
            // A null array is the only case where TerminalPaket stays null on return.
            if (data == null) return false;

            // Only packets of at most 54 bytes that are not 47 bytes long are parsed here; the
            // rest go to Razbor. For example, 54 bytes is parsed below, while 47 or 60 bytes is
            // passed on. The highest index read below is 52, so a packet shorter than 53 bytes
            // throws inside the try and returns false.
            if (!((data.Length <= 54) && (data.Length != 47)))
            {
                res = Razbor(data, out TerminalPaket);
                return res;
            }

            // The GPS, GSM and IO containers are created before the try, so the error path still
            // returns a packet whose parts are non-null.
            TerminalPaket = new Terminal_Paket();

            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.GSMData = new GSM_Data();
            TerminalPaket.IOData = new IO_Data();
            TerminalPaket.ProtocolType = Protocol_Type.Fort_1x;

            try
            {
                string bcdText = "";
                string nDateBCD = "";
                string nMonthBCD = "";
                string nYearBCD = "";
                string nHourBCD = "";
                string nMinuteBCD = "";
                string nSecondBCD = "";

                // Proto Tag
                if (data[0] == 29) TerminalPaket.PakType = PaketType.PT_current;
                // Tag byte 29 (0x1D) marks a current record and 45 (0x2D) marks a stored one; any
                // other value leaves PakType at its default.
                if (data[0] == 45) TerminalPaket.PakType = PaketType.PT_BlackBox; // 2d

                // IMEI
                bcdText = "";
                // Eight bytes give 16 BCD digits; the leading digit is dropped to leave a
                // 15-character IMEI.
                for (int i = 1; i < 9; i++)
                {
                    // Assumes TerminalInfo is already created by the Terminal_Paket constructor,
                    // since it is not assigned here.
                    bcdText += ConvertBCDtoStr(data[i]);
                }
                TerminalPaket.TerminalInfo.IMEI = bcdText.Substring(1);

                // Номер действия
                TerminalPaket.TerminalInfo.ActionNumber = byte.Parse(ConvertBCDtoStr(data[9]));


                // Flag holds the hemisphere sign, which is applied after the degrees and minutes
                // are summed.
                int Flag = 1;
                double degrees = 0d;
                int itmp;

                // gps

                // Latitude
                Flag = 1;
                // Byte 10 equal to 1 means southern latitude; any other value is taken as
                // positive.
                if (data[10] == 1) Flag = -1;
                degrees = 0;
                // Byte 11 is whole degrees; bytes 12 to 14 form minutes as MM.mmmm. For example,
                // 0x55 0x45 0x12 0x34 gives 55 + 45.1234 / 60 = 55.75206.
                degrees = double.Parse(ConvertBCDtoStr(data[11]));

                bcdText = ConvertBCDtoStr(data[12]);
                // The separator comes from the current culture because double.Parse below reads
                // with the current culture, so "45.1234" and "45,1234" each parse on their
                // matching locale.
                bcdText += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += ConvertBCDtoStr(data[13]);
                bcdText += ConvertBCDtoStr(data[14]);
                degrees += double.Parse(bcdText) / 60d;

                TerminalPaket.GPSData.Latitude = degrees * Flag;

                // Longitude
                Flag = 1;
                // The high nibble of byte 15 is the western flag (1 means negative) and the low
                // nibble is the hundreds digit of degrees.
                itmp = (data[15] & 0xF0);
                itmp >>= 4;
                if (itmp == 1) Flag = -1;
                itmp = (data[15] & 0x0F);

                // A lone nibble through ConvertBCDtoStr yields "0" plus the digit. So a low nibble
                // of 1 followed by 0x23 in byte 16 gives "0123", which is 123 degrees.
                bcdText = ConvertBCDtoStr((byte)itmp);
                bcdText += ConvertBCDtoStr(data[16]);
                // degrees is overwritten here rather than added to, so the latitude value held
                // just before does not leak into the longitude.
                degrees = double.Parse(bcdText);
                bcdText = ConvertBCDtoStr(data[17]);
                bcdText += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += ConvertBCDtoStr(data[18]);
                bcdText += ConvertBCDtoStr(data[19]);
                degrees += double.Parse(bcdText) / 60d;

                TerminalPaket.GPSData.Longitude = degrees * Flag;

                // вычисляем дату и время
                nYearBCD = ConvertBCDtoStr(data[20]);
                nMonthBCD = ConvertBCDtoStr(data[21]);
                nDateBCD = ConvertBCDtoStr(data[22]);
                nHourBCD = ConvertBCDtoStr(data[23]);
                nMinuteBCD = ConvertBCDtoStr(data[24]);
                nSecondBCD = ConvertBCDtoStr(data[25]);

                // Builds "YY.MM.DD hh:mm:ss" text; the date parse inside the next try depends on
                // the current culture accepting this year-first order.
                bcdText = nYearBCD + "." + nMonthBCD + "." + nDateBCD + " " + nHourBCD + ":" + nMinuteBCD + ":" + nSecondBCD;

                // Validity
                try
                {
                    // The top three bits of byte 35 hold the fix state; values 4 to 7 match no
                    // branch and leave State at its default.
                    itmp = (data[35] & 0xE0);
                    itmp >>= 5;
                    if (itmp == 0) TerminalPaket.GPSData.State = GPSstate.GPS_init;
                    if (itmp == 1) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                    if (itmp == 2) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                    if (itmp == 3) TerminalPaket.GPSData.State = GPSstate.GPS_off;

                    // маркер, что время было получено из навигации
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    }
                    else
                        TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                    // The parse is done after the source is chosen, so if it throws, the catch
                    // below overrides both the source and the time.
                    TerminalPaket.Time = System.DateTime.Parse(bcdText);
                }
                catch
                {
                    // Falls back to the server's current UTC time and clears res, while parsing of
                    // the remaining fields carries on.
                    TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;

                    res = false;
                }

                // Speed
                bcdText = ConvertBCDtoStr(data[26]);
                bcdText += ConvertBCDtoStr(data[27]);
                // Two BCD bytes give four digits, with the point put after the third. For example,
                // 0x01 0x23 gives "012.3", which is 12.3.
                bcdText = bcdText.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Speed = double.Parse(bcdText);

                // Direction
                bcdText = ConvertBCDtoStr(data[28]);
                bcdText += ConvertBCDtoStr(data[29]);
                bcdText = bcdText.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Direction = double.Parse(bcdText);

                // Altitude
                Flag = 1;
                // Altitude uses the same layout as longitude: a sign nibble, then a
                // hundreds-of-thousands nibble, then four more BCD digits, giving whole units from
                // 0 to 99999.
                itmp = (data[30] & 0xF0);
                itmp >>= 4;
                if (itmp == 1) Flag = -1;
                itmp = (data[30] & 0x0F);

                bcdText = ConvertBCDtoStr((byte)itmp);
                bcdText += ConvertBCDtoStr(data[31]);
                bcdText += ConvertBCDtoStr(data[32]);

                TerminalPaket.GPSData.Altitude = (double.Parse(bcdText) * Flag);

                // SatelliteVisible
                TerminalPaket.GPSData.VisibleSatellites = byte.Parse(ConvertBCDtoStr(data[33]));

                // SatelliteTracked
                TerminalPaket.GPSData.TrackedSatellites = byte.Parse(ConvertBCDtoStr(data[34]));

                // status
                itmp = (data[35] & 0x1F);
                // The low five bits of the byte that carries the fix state are kept as the
                // terminal status code.
                TerminalPaket.TerminalInfo.State = (byte)itmp;

                // gsm
                if (data[36] == 99)
                {
                    TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                }
                else
                {
                    TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                    TerminalPaket.GSMData._GSMStrength = ((data[36] * 100d) / 31d);
                }

                // input
                String tm = "";
                // The binary text is padded to 8 characters so that tm[7] is always bit 0 and
                // tm[0] is always bit 7.
                tm = Convert.ToString(data[38], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }

                int IOIndex = 1;
                // Walking from tm[7] down to tm[0] maps bit 0 to input 1 and bit 7 to input 8, so
                // the list is in ascending input order.
                for (int i = 7; i >= 0; i--)
                {
                    DigitUnitsData StU = new DigitUnitsData(IOIndex++, (tm[i] == '1' ? true : false));
                    TerminalPaket.IOData.Inputs.Add(StU);
                }

                // analog input
                tm = Convert.ToString(data[37], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }

                // Only bits 0 and 1 of byte 37 are used, becoming inputs 9 and 10 after the eight
                // inputs from byte 38.
                DigitUnitsData StU2 = new DigitUnitsData(0x09, (tm[7] == '1' ? true : false));
                TerminalPaket.IOData.Inputs.Add(StU2);
                StU2 = new DigitUnitsData(0x0a, (tm[6] == '1' ? true : false));
                TerminalPaket.IOData.Inputs.Add(StU2);

                bcdText = ConvertBCDtoStr(data[39]);
                bcdText += ConvertBCDtoStr(data[40]);
                // Analog and power values put the point after the second of four digits. For
                // example, 0x12 0x34 gives 12.34.
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU = new AnalogUnitsData(1, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU);


                bcdText = ConvertBCDtoStr(data[41]);
                bcdText += ConvertBCDtoStr(data[42]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU2 = new AnalogUnitsData(2, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU2);

                bcdText = ConvertBCDtoStr(data[43]);
                bcdText += ConvertBCDtoStr(data[44]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU3 = new AnalogUnitsData(3, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU3);

                bcdText = ConvertBCDtoStr(data[45]);
                bcdText += ConvertBCDtoStr(data[46]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU4 = new AnalogUnitsData(4, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU4);


                // output
                tm = Convert.ToString(data[48], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }

                // Outputs follow the same scheme as inputs: byte 48 gives outputs 1 to 8, then
                // bits 0 and 1 of byte 47 give outputs 9 and 10.
                IOIndex = 1;
                for (int i = 7; i >= 0; i--)
                {
                    DigitUnitsData StO = new DigitUnitsData(IOIndex++, (tm[i] == '1' ? true : false));
                    TerminalPaket.IOData.Outputs.Add(StO);
                }

                // second output
                tm = Convert.ToString(data[47], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }
                DigitUnitsData StO2 = new DigitUnitsData(0x09, (tm[7] == '1' ? true : false));
                TerminalPaket.IOData.Outputs.Add(StO2);
                StO2 = new DigitUnitsData(0x0a, (tm[6] == '1' ? true : false));
                TerminalPaket.IOData.Outputs.Add(StO2);


                // power
                bcdText = ConvertBCDtoStr(data[49]);
                bcdText += ConvertBCDtoStr(data[50]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.TerminalInfo.IntPower = double.Parse(bcdText);

                bcdText = ConvertBCDtoStr(data[51]);
                bcdText += ConvertBCDtoStr(data[52]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.TerminalInfo.ExtPower = double.Parse(bcdText);

            }
            catch (Exception ex)
            {
                res = false;
                // Every exception in the main body is reported through goErrorEvent, and
                // TerminalPaket still holds whatever fields were filled before the failure.
                goErrorEvent(ex);
            }
            return res;
        }


        //////////////////////////////////////////////////////////////////////////
        // парсинг посылки
        //
        // TR100_1_3_24, MORION

        public bool Razbor_AT300v1(byte[] data, out Terminal_Paket TerminalPaket)
        {
            // No length check or dispatch is done here; the highest index read is 45, so a packet
            // must be at least 46 bytes long. A null array throws inside the try, which returns
            // false with a non-null TerminalPaket.
            bool res = true;
            TerminalPaket = new Terminal_Paket();
            TerminalPaket.ProtocolType = Protocol_Type.Morion_AT;

            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.GSMData = new GSM_Data();
            TerminalPaket.IOData = new IO_Data();

            try
            {
                string bcdText = "";
                string nDateBCD = "";
                string nMonthBCD = "";
                string nYearBCD = "";
                string nHourBCD = "";
                string nMinuteBCD = "";
                string nSecondBCD = "";

                // Proto Tag
                TerminalPaket.PakType = PaketType.PT_current;

                // IMEI
                bcdText = "";
                // Five BCD bytes give ten digits, which are appended to a fixed five-digit prefix
                // to form a 15-character IMEI.
                for (int i = 1; i < 6; i++)
                {
                    bcdText += ConvertBCDtoStr(data[i]);
                }
                TerminalPaket.TerminalInfo.IMEI = "35204" + bcdText;

                // Номер действия
                TerminalPaket.TerminalInfo.ActionNumber = byte.Parse(ConvertBCDtoStr(data[6]));

                int Flag = 1;
                double degrees = 0;
                int itmp;

                // gps


                // Latitude
                Flag = 1;
                // From here the latitude, longitude, date, speed, direction, altitude and
                // satellite fields use the same encodings as the Fort parser, shifted three bytes
                // earlier.
                if (data[7] == 1) Flag = -1;
                degrees = 0;
                degrees = double.Parse(ConvertBCDtoStr(data[8]));

                bcdText = ConvertBCDtoStr(data[9]);
                bcdText += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += ConvertBCDtoStr(data[10]);
                bcdText += ConvertBCDtoStr(data[11]);
                degrees += double.Parse(bcdText) / 60d;

                TerminalPaket.GPSData.Latitude = degrees * Flag;

                // Longitude
                Flag = 1;
                itmp = (data[12] & 0xF0);
                itmp >>= 4;
                if (itmp == 1) Flag = -1;
                itmp = (data[12] & 0x0F);

                bcdText = ConvertBCDtoStr((byte)itmp);
                bcdText += ConvertBCDtoStr(data[13]);
                degrees = double.Parse(bcdText);
                bcdText = ConvertBCDtoStr(data[14]);
                bcdText += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                bcdText += ConvertBCDtoStr(data[15]);
                bcdText += ConvertBCDtoStr(data[16]);
                degrees += double.Parse(bcdText) / 60d;

                TerminalPaket.GPSData.Longitude = degrees * Flag;

                // вычисляем дату и время
                nYearBCD = ConvertBCDtoStr(data[17]);
                nMonthBCD = ConvertBCDtoStr(data[18]);
                nDateBCD = ConvertBCDtoStr(data[19]);
                nHourBCD = ConvertBCDtoStr(data[20]);
                nMinuteBCD = ConvertBCDtoStr(data[21]);
                nSecondBCD = ConvertBCDtoStr(data[22]);

                bcdText = nYearBCD + "." + nMonthBCD + "." + nDateBCD + " " + nHourBCD + ":" + nMinuteBCD + ":" + nSecondBCD;

                // Validity
                try
                {
                    // Fix state and status share byte 32 here, with the fix state in the top three
                    // bits as in the Fort layout.
                    itmp = (data[32] & 0xE0);
                    itmp >>= 5;
                    if (itmp == 0) TerminalPaket.GPSData.State = GPSstate.GPS_init;
                    if (itmp == 1) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                    if (itmp == 2) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                    if (itmp == 3) TerminalPaket.GPSData.State = GPSstate.GPS_off;


                    // маркер, что время было получено из навигации
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    }
                    else
                        TerminalPaket.TimeSource = Time_Source.TS_Terminal;

                    TerminalPaket.Time = System.DateTime.Parse(bcdText);
                }
                catch
                {
                    // A failed date parse falls back to server UTC time but leaves res unchanged,
                    // so this method can still return true with a server timestamp.
                    TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                }

                // Speed
                bcdText = ConvertBCDtoStr(data[23]);
                bcdText += ConvertBCDtoStr(data[24]);
                bcdText = bcdText.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Speed = double.Parse(bcdText);

                // Direction
                bcdText = ConvertBCDtoStr(data[25]);
                bcdText += ConvertBCDtoStr(data[26]);
                bcdText = bcdText.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.GPSData.Direction = double.Parse(bcdText);

                // Altitude
                Flag = 1;
                itmp = (data[27] & 0xF0);
                itmp >>= 4;
                if (itmp == 1) Flag = -1;
                itmp = (data[27] & 0x0F);

                bcdText = ConvertBCDtoStr((byte)itmp);
                bcdText += ConvertBCDtoStr(data[28]);
                bcdText += ConvertBCDtoStr(data[29]);
                TerminalPaket.GPSData.Altitude = (double.Parse(bcdText) * Flag);

                // SatelliteVisible
                TerminalPaket.GPSData.VisibleSatellites = byte.Parse(ConvertBCDtoStr(data[30]));

                // SatelliteTracked
                TerminalPaket.GPSData.TrackedSatellites = byte.Parse(ConvertBCDtoStr(data[31]));


                // status
                itmp = (data[32] & 0x1F);
                TerminalPaket.TerminalInfo.State = (byte)itmp;

                // gsm
                if (data[33] == 99)
                {
                    TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                }
                else
                {
                    TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                    TerminalPaket.GSMData._GSMStrength = ((data[33] * 100d) / 31d);
                }


                // input
                String tm = "";
                tm = Convert.ToString(data[34], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }

                // Seven inputs are read: the loop stops before tm[0], so bits 0 to 6 become inputs
                // 10 to 16 and bit 7 is ignored.
                int IOIndex = 10;
                for (int i = 7; i > 0; i--)
                {
                    DigitUnitsData StU = new DigitUnitsData(IOIndex++, (tm[i] == '1' ? true : false));
                    TerminalPaket.IOData.Inputs.Add(StU);
                }

                // Three analog channels are read here, from bytes 35 to 40, each as two BCD bytes
                // with the point after the second digit.
                bcdText = ConvertBCDtoStr(data[35]);
                bcdText += ConvertBCDtoStr(data[36]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU = new AnalogUnitsData(1, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU);


                bcdText = ConvertBCDtoStr(data[37]);
                bcdText += ConvertBCDtoStr(data[38]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU2 = new AnalogUnitsData(2, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU2);

                bcdText = ConvertBCDtoStr(data[39]);
                bcdText += ConvertBCDtoStr(data[40]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                AnalogUnitsData AnU3 = new AnalogUnitsData(3, double.Parse(bcdText));
                TerminalPaket.IOData.AnalogInputs.Add(AnU3);

                // output
                tm = Convert.ToString(data[41], 2);

                while (tm.Length < 8)
                {
                    tm = "0" + tm;
                }

                // Bits 0 to 5 of byte 41 become outputs 2 to 7; bits 6 and 7 are not read.
                IOIndex = 2;
                for (int i = 7; i > 1; i--)
                {
                    DigitUnitsData StO = new DigitUnitsData(IOIndex++, (tm[i] == '1' ? true : false));
                    TerminalPaket.IOData.Outputs.Add(StO);
                }

                // power
                bcdText = ConvertBCDtoStr(data[42]);
                bcdText += ConvertBCDtoStr(data[43]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.TerminalInfo.IntPower = double.Parse(bcdText);

                bcdText = ConvertBCDtoStr(data[44]);
                bcdText += ConvertBCDtoStr(data[45]);
                bcdText = bcdText.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                TerminalPaket.TerminalInfo.ExtPower = double.Parse(bcdText);
            }
            catch (Exception ex)
            {
                res = false;
                goErrorEvent(ex);
            }

            return res;
        }

        //////////////////////////////////////////////////////////////////////////
        // convert BCD to string
        // 
        // Details: BCD - is a binary representation of packet byte (8 bits). Each value is stored
        // in two decimal digits - each in 4 bits
        private string ConvertBCDtoStr(byte BCD)
        {
            // Each nibble is turned into its own decimal text and the two are joined. For example,
            // 0x45 gives "45". A nibble above 9 gives two characters, so 0x1A gives "110", and
            // numeric parsing then reads the result as a larger number.
            string result = "";
            string bits = "";

            bits = Convert.ToString(BCD, 2);

            // Padding to eight characters keeps the high nibble in the first four characters, so
            // 0x05 gives "0" + "5" rather than a single-nibble split.
            while (bits.Length < 8)
            {
                bits = "0" + bits;
            }
            result = Convert.ToInt32(bits.Substring(0, 4), 2).ToString() + Convert.ToInt32(bits.Substring(4), 2).ToString();
            return result;
        }

        /// <summary>
        /// Turns a one- or two-digit decimal string into one packed BCD byte, used by TranZcoding
        /// to write coordinate fields.
        /// </summary>
        private static byte ConvertStrtoBCD(string digits)
        {
            byte result = 0;
            // A single digit is padded, so "7" becomes 0x07.
            while (digits.Length < 2)
            {
                digits = "0" + digits;
            }

            // Only the first two characters are used, so "123" would encode as 0x12. A character
            // that is not a digit, such as a minus sign, throws a FormatException.
            byte high = (byte)Convert.ToInt32(digits[0].ToString());
            byte low = (byte)Convert.ToInt32(digits[1].ToString());
            result = (byte)(high << 4);
            result += low;
            return result;
        }


        //////////////////////////////////////////////////////////////////////////
        // транскодинг Lat/Lon пакета
        // 
        public bool TranZcoding(ref byte[] data, double lon, double lat)
        {
            // The type stays Unknown unless a check below matches, and Unknown falls through the
            // switch to a true result with the array untouched.
            Protocol_Type ptype = Protocol_Type.Unknown;

            // Detection runs inside its own try, so a null array is reported through goErrorEvent
            // and the method still returns true.
            try
            {

                // определим тип протокола
                if ((data[0] == 0x1D) || (data[0] == 0x2D))
                {
                    // Among 0x1D/0x2D packets, 54 bytes means the Fort layout that
                    // Razbor_Fort300v1 reads, and 47 bytes means the Morion layout. A longer
                    // packet counts as Fort_2x only when byte 55 starts a 0x1E tag.
                    if (data.Length == 54)
                    {
                        ptype = Protocol_Type.Fort_1x;
                    }
                    if (data.Length == 47)
                    {
                        ptype = Protocol_Type.Morion_AT;
                    }
                    if (data.Length > 56)
                    {
                        if (data[55] == 0x1E)
                            ptype = Protocol_Type.Fort_2x;
                    }

                }
                // TR102 is detected by a '$' first byte, a ',' at index 16 and a '!' last byte; it
                // is checked after the tag-byte test, so it overrides that result when it matches.
                if ((data.Length > 16) && (data[0] == 0x24))
                {
                    if (data[16] == 0x2C)
                    {
                        if (data[data.Length - 1] == 0x21)
                        {
                            ptype = Protocol_Type.TR102;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                goErrorEvent(ex);
            }

            // Only Fort_1x and Fort_2x packets are rewritten. Both use the Fort offsets 10 to 19
            // for position and 26 to 27 for speed, so they share one encoder.
            switch (ptype)
            {
                case Protocol_Type.Fort_1x:
                case Protocol_Type.Fort_2x:
                    try
                    {
                        // Speed is forced to zero at the same two bytes the Fort parser reads as
                        // speed.
                        data[26] = 0;  // скорость
                        data[27] = 0;


                        // latitude

                        if (lat < 0) data[10] = 1; else data[10] = 0;

                        // Latitude is split into whole degrees, whole minutes and then two pairs
                        // of fractional-minute digits, each written as one BCD byte. For example,
                        // -33.5 gives byte 10 = 1, then 0x33, 0x30, 0x00, 0x00.
                        int ilat = (int)Math.Abs(lat);
                        data[11] = ConvertStrtoBCD(ilat.ToString());
                        double dlat = (Math.Abs(lat) - ilat) * 60;
                        ilat = (int)dlat;
                        dlat = dlat - ilat;
                        data[12] = ConvertStrtoBCD(Math.Abs(ilat).ToString());
                        dlat = dlat * 100;
                        ilat = (int)dlat;
                        data[13] = ConvertStrtoBCD(Math.Abs(ilat).ToString());
                        dlat = dlat - ilat;
                        // Truncating with (int) rather than rounding can drop the last digit by
                        // one when the binary fraction falls just below the decimal value.
                        ilat = (int)(dlat * 100);
                        data[14] = ConvertStrtoBCD(Math.Abs(ilat).ToString());

                        // longitude
                        data[15] = 0;
                        // The sign goes in the high nibble of byte 15 and the hundreds digit of
                        // degrees in the low nibble, matching what the parser reads.
                        if (lon < 0) data[15] = 0x10;
                        double dlon;
                        if (Math.Abs(lon) >= 100)
                        {
                            // Degrees of 100 or more are reduced by 100, and the low nibble is
                            // raised to 1. For example, 123.25 gives byte 15 = 0x01, then 0x23 for
                            // degrees, 0x15 for minutes, and 0x00, 0x00.
                            dlon = Math.Abs(lon) - 100; data[15]++;
                        }
                        else
                            dlon = Math.Abs(lon);

                        int ilon = (int)dlon;
                        data[16] = ConvertStrtoBCD(Math.Abs(ilon).ToString());
                        dlon = (dlon - ilon) * 60;
                        ilon = (int)dlon;
                        dlon = dlon - ilon;
                        data[17] = ConvertStrtoBCD(Math.Abs(ilon).ToString());
                        dlon = dlon * 100;
                        ilon = (int)dlon;
                        data[18] = ConvertStrtoBCD(Math.Abs(ilon).ToString());
                        dlon = dlon - ilon;
                        ilon = (int)(dlon * 100);
                        data[19] = ConvertStrtoBCD(Math.Abs(ilon).ToString());
                    }
                    catch
                    {
                        // An encoding failure returns false, but bytes already written stay in the
                        // array, so the packet may be partly rewritten.
                        return false;
                    }
                    break;

                // TR102 packets are recognized but not rewritten, and the method still returns
                // true for them.
                case Protocol_Type.TR102:
                    break;
            }

            return true;
        }

        //////////////////////////////////////////////////////////////////////////
        // транскодинг пакета для отправки данных на терминал (изменение счётчика)
        // CounterID - Ид. счётчика
        // Value - новое значение счётчика
        public bool TranzCodingCounter(ref byte[] data, int CounterID, long Value)
        {
            // result is cleared only by the length check below and does not stop the update, so
            // the method can both rewrite data and return false.
            bool result = true;

            // find a porper 0x1E tag
            bool isTagFound = false;

            try
            {
                // Counter tags start at byte 55 and have the form 0x1E, a length byte, an ID byte
                // holding CounterID + 1, then a big-endian value. The first tag's value is written
                // at fixed bytes 58 to 63, whatever its length byte says.
                if ((data.Length > 55) && (data[55] == 0x1E))
                {
                    // At most four further tags are scanned after the first one, so a matching
                    // counter sixth or later in the chain is not found and gets a new tag instead.
                    int TT = 4;
                    int TL = data[56];
                    // TP points just past the first tag's payload, which is where the next tag
                    // header is expected.
                    int TP = 57 + TL;

                    if ((TL + 57) > data.Length) result = false;

                    if (data[57] - 1 == CounterID)
                    {
                        // Only the low 48 bits of Value are stored, most significant byte first.
                        // For example, 0x0102030405 becomes 00 01 02 03 04 05.
                        data[58] = (byte)(Value >> 40);
                        data[59] = (byte)(Value >> 32);
                        data[60] = (byte)(Value >> 24);
                        data[61] = (byte)(Value >> 16);
                        data[62] = (byte)(Value >> 8);
                        data[63] = (byte)(Value);

                        isTagFound = true;
                    }


                    // The scan stops at the first byte that is not 0x1E or when the header would
                    // run past the array. Each matching tag is overwritten, so a repeated counter
                    // ID has every copy updated.
                    while ((TP + 1 < data.Length) && (TT > 0) && (data[TP] == 0x1E))
                    {
                        TL = data[TP + 1];
                        if (data[TP + 2] - 1 == CounterID)
                        {
                            data[TP + 3] = (byte)(Value >> 40);
                            data[TP + 4] = (byte)(Value >> 32);
                            data[TP + 5] = (byte)(Value >> 24);
                            data[TP + 6] = (byte)(Value >> 16);
                            data[TP + 7] = (byte)(Value >> 8);
                            data[TP + 8] = (byte)(Value);

                            isTagFound = true;
                        }

                        // Moves past the two header bytes plus the declared payload length to
                        // reach the next header.
                        TP = TP + 2 + TL;
                        TT--;
                    }
                }

                // have to insert 0x1E into exsisted or new tag
                if (!isTagFound)
                {
                    int size = 0;
                    // A plain 54-byte packet grows to 64 bytes: byte 54 stays zero, and the new
                    // tag fills bytes 55 to 63 so it sits where the scan above expects the first
                    // tag.
                    if (data.Length == 54)
                    {
                        size = 64;
                    }
                    else
                        if (data[55] == 0x1E)
                            size = data.Length + 2 + 7;
                        else
                            return false;

                    byte[] tmp = new byte[size];

                    // copy old data
                    data.CopyTo(tmp, 0);

                    // generate a new tag
                    tmp[size - 9] = 0x1E;  // tag type
                    tmp[size - 8] = 0x07;  // lenght
                    tmp[size - 7] = (byte)(CounterID + 1); // param ID

                    // value payload
                    tmp[size - 6] = (byte)(Value >> 40);
                    tmp[size - 5] = (byte)(Value >> 32);
                    tmp[size - 4] = (byte)(Value >> 24);
                    tmp[size - 3] = (byte)(Value >> 16);
                    tmp[size - 2] = (byte)(Value >> 8);
                    tmp[size - 1] = (byte)(Value);

                    // new packet
                    data = new byte[size];

                    tmp.CopyTo(data, 0);
                }


            }
            catch
            {
                // Any exception, such as a header whose ID byte lies past the end of the array,
                // returns false, and writes made before the exception stay in the array.
                return false;
            }


            return result;
        }

       
    }
}
