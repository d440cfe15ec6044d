/*
 * Recognises raw terminal packets by fixed byte signatures, lengths and XOR checksums, passes each
 * to a format-specific decoder that fills a Terminal_Paket, then marks implausible GPS fixes
 * invalid. Razbor is the main entry point; its tests run in a fixed order and the first match
 * wins, so earlier signatures shadow later ones. TranZcoding uses GetProtocol and a subset of the
 * same decoders to rewrite a buffer through ConvertToV3. The class also keeps a list of Listener
 * objects and passes commands to each one's client, and its go* methods raise the public events.
 * Razbor and the decoders shown here catch exceptions, report them through ErrorEvent and return
 * false.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Collections;
using System.Globalization;

namespace LanviNo
{
    public partial class LanviNo
    {
        public event onError ErrorEvent;
        public event TerminalConnectedDelegate TerminalConnected;
        public event TerminalDisconnectedDelegate TerminalDisconnected;
        public event TerminalSendedKomDelegate TerminalSendedKom;
        public event TerminalSendedTextDelegate TerminalSendedText;

        /// <summary>
        /// Holds the Listener objects added by Connect2Listener, and the command methods loop over
        /// it in insertion order. Because the list is non-generic, each foreach casts its elements
        /// to Listener.
        /// </summary>
        ArrayList listeners = new ArrayList();
        /// <summary>
        /// Number format for altitude, speed, direction, HDOP and power fields. The constructor
        /// sets its decimal separator to a dot, so a value such as 12.5 parses the same way
        /// whatever the machine culture is.
        /// </summary>
        CultureInfo cult = new CultureInfo("ru-RU");

        public LanviNo()
        {
            cult.NumberFormat.NumberDecimalSeparator = ".";
        }

        /// <summary>
        /// Each go* method checks for subscribers first, because invoking a null event delegate
        /// throws a NullReferenceException. With no subscribers the call does nothing.
        /// </summary>
        public void goErrorEvent(Exception err)
        {
            if (ErrorEvent != null) ErrorEvent(err);
        }

        public void goTerminalConnected(long num)
        {
            if (TerminalConnected != null) TerminalConnected(num);
        }

        public void goTerminalDisconnected(long num)
        {
            if (TerminalDisconnected != null) TerminalDisconnected(num);
        }

        public void goTerminalSendedKom(long num)
        {
            if (TerminalSendedKom != null) TerminalSendedKom(num);
        }

        public void goTerminalSendedText(long num, string txt)
        {
            if (TerminalSendedText != null) TerminalSendedText(num, txt);
        }

        /// <summary>
        /// Returns true only when a matching decoder succeeds. On a decoder failure, no match or
        /// any exception it returns false, and TerminalPaket is then either a partly filled packet
        /// or an empty one, but never null.
        /// </summary>
        public bool Razbor(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool result = false; TerminalPaket = null;

            try
            {
                // The tests are read from top to bottom. Bytes are indexed before any length
                // check, so an array too short for the indexes reached throws into the catch.
                // Because && short-circuits, a two-byte array whose second byte is not 0x01 still
                // passes this test safely.
                if (data[1] == 0x01 && data[2] == 0x04 && data[5] == 0x01 && data[6] == 0x10 && data[7] == 0x87)
                {
                    result = Razbor_Hiton(data, out TerminalPaket);
                    // CorrectingPaket runs even when the decoder returned false, so a partly
                    // filled packet still gets its GPS plausibility check.
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data[0] == 0xDA && data[1] == 0x01)
                {
                    result = Razbor_V3(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data[0] == 0xDA && data[1] == 0x02 && data[2] == 0x0B)
                {
                    result = Razbor_V3_1(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                // These two first-byte values are told apart only by packet length: exactly 54
                // bytes, exactly 47 bytes, or more than 56 bytes with byte 55 equal to 0x1E. Any
                // other length falls through to the later tests.
                if (data[0] == 0x1D || data[0] == 0x2D)
                {
                    if (data.Length == 54)
                    {
                        result = Razbor_Fort_v1(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }

                    if (data.Length == 47)
                    {
                        result = Razbor_AT(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }

                    if (data.Length > 56 && data[55] == 0x1E)
                    {
                        result = Razbor_Fort_v2(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                }

                // The length guard comes first so that reading byte 16 can't throw. After it, the
                // last byte must also match.
                if (data.Length > 16 && data[0] == 0x24 && data[16] == 0x2C)
                {
                    if (data[data.Length - 1] == 0x21)
                    {
                        result = Razbor_TR102(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                }

                if (data.Length > 16 && data[0] == 0x47 && data[1] == 0x53)
                {
                    if (data[data.Length - 1] == 0x21)
                    {
                        result = Razbor_TR203(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                }

                if (data.Length > 16 && data[0] == 0x69 && data[1] == 0x6D && data[2] == 0x65 && data[3] == 0x69 && data[4] == 0x3A
                    && data[data.Length - 1] == 0x3B)
                {
                    result = Razbor_TK102(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data.Length > 31 && data[10] == 0x2C && data[23] == 0x2C && data[24] == 0x47 && data[25] == 0x50 && data[26] == 0x52
                    && data[27] == 0x4D && data[28] == 0x43 && data[29] == 0x2C)
                {
                    result = Razbor_TK102v2(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                // Byte 46 must equal the XOR of bytes 0 to 45. For example, if those bytes XOR to
                // 0x3C, the last byte must be 0x3C.
                if (data.Length == 47 && (data[0] == 0xAA || data[0] == 0xAB))
                {
                    byte crc = 0;
                    for (int i = 0; i < 46; i++)
                        crc ^= data[i];

                    if (crc == data[46])
                    {
                        result = Razbor_BM(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                    else
                        result = false;
                }

                // Two branches share length 66 with byte 2 equal to 0x42. Only packets with byte 3
                // equal to 0x01 and a nonzero byte 4 try Razbor_2B; all others go to the
                // Razbor_NUC51 test below. Byte 65 is the XOR of bytes 0 to 64, so a 2B candidate
                // that fails here also fails the identical check below.
                if (data.Length == 66 && data[2] == 0x42 && data[3] == 0x01 && data[4] != 0x00)
                {
                    byte crc = 0;
                    for (int i = 0; i < 65; i++)
                        crc ^= data[i];

                    if (crc == data[65])
                    {
                        result = Razbor_2B(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                }

                if (data.Length == 66 && data[2] == 0x42)
                {
                    byte crc = 0;
                    for (int i = 0; i < 65; i++)
                        crc ^= data[i];

                    if (crc == data[65])
                    {
                        result = Razbor_NUC51(data, out TerminalPaket);
                        CorrectingPaket(ref TerminalPaket);
                        return result;
                    }
                }

                if (data.Length >= 32 && data[0] == 0x2b && data[5] == 0x7e)
                {
                    result = Razbor_Granit26(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data[0] == 0xcc && data.Length == 25)
                {
                    result = Razbor_Locarus(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                // Only the first three bytes are tested, with no length requirement, so any array
                // with this prefix reaches Razbor_FM4.
                if (data[0] == 0x08 && data[1] == 0x00 && data[2] == 0x00)
                {
                    result = Razbor_FM4(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data[0] == 0x07 && data[1] == 0x00 && data[2] == 0x00) {
                    result = Razbor_GH12(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data.Length>25 && data[0]==0x31 && data[1] == 0x30 && data[10] == 0x2C && data[11] == 0x32 && data[12] == 0x30 && data[25] == 0x2c)
                {
                    result = Razbor_ITx8(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                if (data.Length > 20 && data[0] == 0x24 && data[1] == 0x24 && data[19] == 0x7c)
                {
                    result = Razbor_AVL(data, out TerminalPaket);
                    CorrectingPaket(ref TerminalPaket);
                    return result;
                }

                // Reached only when no signature matched. Result is still false, and the caller
                // gets an empty packet instead of null.
                if (TerminalPaket == null) TerminalPaket = new Terminal_Paket();
            }
            catch (Exception err)
            {
                result = false;
                TerminalPaket = new Terminal_Paket();
                goErrorEvent(err);
            }

            return result;
        }

        /// <summary>
        /// Creates a Listener that is linked both ways with this object and with a new
        /// GisClient_FortListener built from the two ports. It then registers the Listener so that
        /// SendKom, CancelKom, ReloadListener and GetNewIMEIs reach it. A second call adds another
        /// listener, and nothing here checks for repeated ports.
        /// </summary>
        public void Connect2Listener(int ListenerPort, int ServerPort)
        {
            Listener listener = new Listener();
            listener.Scrutiny = this;
            listener.IMEIs = new List<long>();
            listener.client = new GisClient_FortListener(ListenerPort, ServerPort);
            listener.client.listener = listener;
            listeners.Add(listener);
        }

        /// <summary>
        /// Sends the command to the client of every registered listener. With no listeners, nothing
        /// happens.
        /// </summary>
        public void SendKom(long num, byte Kom)
        {
            foreach (Listener listener in listeners)
            {
                listener.client.SendKom(num, Kom);
            }
        }

        public void SendKom(long num, string Kom)
        {
            foreach (Listener listener in listeners)
            {
                listener.client.SendKom(num, Kom);
            }
        }

        public void CancelKom(long num)
        {
            foreach (Listener listener in listeners)
            {
                listener.client.CancelKom(num);
            }
        }

        public void ReloadListener()
        {
            foreach (Listener listener in listeners)
            {
                listener.client.ReloadListener();
            }
        }

        /// <summary>
        /// Lists are not merged. The result is the newIMEIs list of the last listener whose list is
        /// non-empty, or null when no listener has entries.
        /// </summary>
        public List<string> GetNewIMEIs()
        {
            List<string> res = null;

            foreach (Listener listener in listeners)
            {
                if (listener.client.newIMEIs.Count > 0)
                    res = listener.client.newIMEIs;
            }

            return res;
        }

        /// <summary>
        /// Rewrites the buffer in place into the Fort V3 layout. Fort V3 input is returned
        /// untouched; Unknown and unsupported types leave data as an empty array and return false.
        /// A packet its decoder fails keeps its bytes and returns false. On an exception, data may
        /// keep its original bytes.
        /// </summary>
        public bool TranZcoding(ref byte[] data)
        {
            // GetProtocol handles its own exceptions, so this call sits outside the try and yields
            // Unknown for arrays it cannot inspect.
            Protocol_Type ptype = GetProtocol(data);
            bool result=true;

            try
            {
                Terminal_Paket TerminalPaket=null;

                switch (ptype)
                {
                    case Protocol_Type.Unknown: data = new byte[0]; return false;
                    case Protocol_Type.Fort_V3: return true;
                    case Protocol_Type.Fort_1x:
                        result = Razbor_Fort_v1(data, out TerminalPaket);
                        // ConvertToV3 replaces the caller's array only after a successful decode.
                        // Its own return value is not stored, so result reflects only the decode.
                        if (result) ConvertToV3(TerminalPaket, out data);
                        break;
                    case Protocol_Type.Fort_2x:
                        result = Razbor_Fort_v2(data, out TerminalPaket);
                        if (result) ConvertToV3(TerminalPaket, out data);
                        break;
                    case Protocol_Type.Morion_AT:
                        result = Razbor_AT(data, out TerminalPaket);
                        if (result) ConvertToV3(TerminalPaket, out data);
                        break;
                    case Protocol_Type.TR102:
                        result = Razbor_TR102(data, out TerminalPaket);
                        if (result) ConvertToV3(TerminalPaket, out data);
                        break;

                    default:
                        data = new byte[0];
                        return false;
                }
            }
            catch (Exception err)
            {
                result = false;
                goErrorEvent(err);
            }

            return result;
        }

        /// <summary>
        /// Encodes an already decoded packet. On an exception, the output is an empty array and the
        /// error is raised through ErrorEvent.
        /// </summary>
        public bool TranZcoding(Terminal_Paket tp, out byte[] data)
        {
            bool result = true;

            try
            {
                result = ConvertToV3(tp, out data);
            }
            catch (Exception err)
            {
                result = false;
                data = new byte[0];
                goErrorEvent(err);
            }

            return result;
        }

        /// <summary>
        /// Repeats the byte tests of Razbor's 0xDA/0x01, 0x1D/0x2D and TR102 branches in the same
        /// relative order, but Razbor runs other tests before and between them. Every other format
        /// Razbor knows comes back as Unknown here.
        /// </summary>
        public Protocol_Type GetProtocol(byte[] data)
        {
            Protocol_Type result = Protocol_Type.Unknown;

            try
            {
                if (data[0] == 0xDA && data[1] == 0x01)
                {
                    return Protocol_Type.Fort_V3;
                }

                if (data[0] == 0x1D || data[0] == 0x2D)
                {
                    if (data.Length == 54)
                    {
                        return Protocol_Type.Fort_1x;
                    }

                    if (data.Length == 47)
                    {
                        return Protocol_Type.Morion_AT;
                    }

                    if (data.Length > 56 && data[55] == 0x1E)
                    {
                        return Protocol_Type.Fort_2x;
                    }
                }

                if (data.Length > 16 && data[0] == 0x24 && data[16] == 0x2C)
                {
                    if (data[data.Length - 1] == 0x21)
                    {
                        return Protocol_Type.TR102;
                    }
                }
            }
            catch
            {
                result = Protocol_Type.Unknown;
            }

            return result;
        }

        /// <summary>
        /// Marks a fix invalid when both coordinates are within one degree of zero, when speed is
        /// above 300, or when altitude is above 8000. For example, longitude 0.4 with latitude -0.7
        /// becomes invalid, while longitude 0.4 with latitude 55.7 is left alone. It can only lower
        /// the state and never sets it to valid. A null packet or missing GPSData is skipped.
        /// </summary>
        private void CorrectingPaket(ref Terminal_Paket TP)
        {
            if (TP != null)
            {
                if (TP.GPSData != null)
                {
                    if (Math.Abs(TP.GPSData.Longitude) < 1.0 && Math.Abs(TP.GPSData.Latitude) < 1.0)
                    {
                        TP.GPSData.State = GPSstate.GPS_invalid;
                    }

                    if (TP.GPSData.Speed > 300 || TP.GPSData.Altitude > 8000)
                    {
                        TP.GPSData.State = GPSstate.GPS_invalid;
                    }
                }
            }
        }

        /// <summary>
        /// Turns each byte into the char with the same code, splits the text on commas and reads
        /// the fields by position. A bad date only sets result to false and falls back to server
        /// time. Any other parse error stops decoding, raises ErrorEvent and returns false with the
        /// fields filled so far.
        /// </summary>
        private bool Razbor_TR102(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool result = true; TerminalPaket = new Terminal_Paket();
            TerminalPaket.GPSData = new GPS_Data();
            TerminalPaket.ProtocolType = Protocol_Type.TR102;

            try
            {
                string buf = ""; for (int i = 0; i < data.Length; i++) buf += Convert.ToChar(data[i]);
                string[] paket = buf.Split(',');

                // The IMEI is field 0 without its first character.
                TerminalPaket.TerminalInfo.IMEI = paket[0].Substring(1);
                TerminalPaket.PakType = PaketType.PT_current;
                TerminalPaket.TerminalInfo.ActionNumber = int.Parse(paket[1]);

                bool no_gps = false;
                // When the action number is 1 and field 2 is the literal M, there is no fix code
                // to parse. This path treats the fix as valid with GPS time, and later reads power
                // from field 12 instead of HDOP from field 11.
                if ((TerminalPaket.TerminalInfo.ActionNumber == 0x01) && (paket[2] == "M")) no_gps = true;
                if (!no_gps)
                {
                    // Fix codes 2 and 3 count as valid, and any other integer is invalid with the
                    // server as time source. A non-numeric value throws to the outer catch.
                    if (int.Parse(paket[2]) == 0x02 || int.Parse(paket[2]) == 0x03) TerminalPaket.GPSData.State = GPSstate.GPS_valid; else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    }
                    else TerminalPaket.TimeSource = Time_Source.TS_server;
                }
                else
                {
                    TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                    TerminalPaket.GPSData.gps_time = true;
                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                }

                try
                {
                    string DateTime = "";

                    // Fields 3 and 4 are six digits each, cut into pairs. For example, 150324 and
                    // 083015 give 15.03.24 08:30:15, which DateTime.Parse reads using the current
                    // culture.
                    DateTime += paket[3].Substring(0, 2) + "." + paket[3].Substring(2, 2) + "." + paket[3].Substring(4, 2) + " ";
                    DateTime += paket[4].Substring(0, 2) + ":" + paket[4].Substring(2, 2) + ":" + paket[4].Substring(4, 2);

                    // A leading pair of 00 is treated as no date, and the current UTC time is used
                    // instead.
                    if (int.Parse(DateTime.Substring(0, 2)) > 0) TerminalPaket.Time = System.DateTime.Parse(DateTime);
                    else TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                }
                catch
                {
                    TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;
                    TerminalPaket.GPSData.gps_time = false;
                    result = false;
                }

                // The longitude field is a hemisphere letter, three degree digits, two minute
                // digits, one skipped character at index 6 and four more minute digits. For
                // example, E03730.1234 gives 37 + 30.1234/60 = 37.502057, and W negates the value.
                // A field of two characters or fewer gives 0.0.
                if (paket[5].Length > 2) TerminalPaket.GPSData.Longitude = int.Parse(paket[5].Substring(1, 3)) + double.Parse(paket[5].Substring(4, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + paket[5].Substring(7, 4)) / 60.0; else TerminalPaket.GPSData.Longitude = 0.0;
                if (paket[5][0] == 'W') TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * -1;

                // Latitude uses two degree digits and skips index 5, so N5545.6789 gives 55 +
                // 45.6789/60 = 55.761315. S negates the value.
                if (paket[6].Length > 2) TerminalPaket.GPSData.Latitude = int.Parse(paket[6].Substring(1, 2)) + double.Parse(paket[6].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + paket[6].Substring(6, 4)) / 60.0; else TerminalPaket.GPSData.Latitude = 0.0;
                if (paket[6][0] == 'S') TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * -1;

                TerminalPaket.GPSData.Altitude = double.Parse(paket[7], cult.NumberFormat);
                // Speed is scaled by 1.852, so 10 in the packet becomes 18.52.
                TerminalPaket.GPSData.Speed = double.Parse(paket[8], cult.NumberFormat) * 1.852;
                TerminalPaket.GPSData.Direction = double.Parse(paket[9], cult.NumberFormat);

                // When the field contains *37, the satellite count is the part before the
                // asterisk. Any other form relabels the packet as TR151 and takes the whole field
                // as an integer cast to byte.
                if (paket[10].Contains("*37")) TerminalPaket.GPSData.TrackedSatellites = byte.Parse(paket[10].Split('*')[0]);
                else
                {
                    TerminalPaket.ProtocolType = Protocol_Type.TR151;
                    TerminalPaket.GPSData.TrackedSatellites = ((byte)int.Parse(paket[10]));

                    if (!no_gps)
                    {
                        // Exclamation marks are removed before parsing, so a trailing one in the
                        // HDOP or power field does not break the number.
                        TerminalPaket.GPSData.HDOP = double.Parse(paket[11].Replace("!", ""), cult.NumberFormat);
                    }
                    else
                    {
                        if (paket[12].Length > 1) TerminalPaket.TerminalInfo.IntPower = double.Parse(paket[12].Replace("!", ""), cult.NumberFormat);
                    }
                }
            }
            catch (Exception err)
            {
                result = false;
                goErrorEvent(err);
            }

            return result;
        }

        /// <summary>
        /// The third character of field 0 selects the layout: r carries a GPS fix, and i carries
        /// power and a list of GSM cells. Any other letter keeps only the IMEI, state and action
        /// number. Errors are handled the same way as in Razbor_TR102.
        /// </summary>
        private bool Razbor_TR203(byte[] data, out Terminal_Paket TerminalPaket)
        {
            bool result = true; TerminalPaket = new Terminal_Paket();
            TerminalPaket.ProtocolType = Protocol_Type.TR203;

            try
            {
                string buf = ""; for (int i = 0; i < data.Length; i++) buf += Convert.ToChar(data[i]);
                string[] paket = buf.Split(',');

                TerminalPaket.TerminalInfo.IMEI = paket[1];
                TerminalPaket.PakType = PaketType.PT_current;

                int err_flag = 0;

                // TryParse leaves State unset when field 2 is not a number. err_flag is then
                // reused for field 4, where any positive value sets the action number to 4.
                if (int.TryParse(paket[2], out err_flag)) TerminalPaket.TerminalInfo.State = err_flag;

                if (int.TryParse(paket[4], out err_flag))
                {
                    if (err_flag > 0) TerminalPaket.TerminalInfo.ActionNumber = 4;
                }

                if (paket[0][2] == 'r')
                {
                    // GPSData is only created in this branch, so i packets leave it null and
                    // CorrectingPaket skips them.
                    TerminalPaket.GPSData = new GPS_Data();

                    // Only the exact text 3 counts as a valid fix here, whereas Razbor_TR102
                    // accepts both 2 and 3.
                    if (paket[6] == "3") TerminalPaket.GPSData.State = GPSstate.GPS_valid; else TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                    if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
                    {
                        TerminalPaket.GPSData.gps_time = true;
                        TerminalPaket.TimeSource = Time_Source.TS_GPS;
                    }
                    else TerminalPaket.TimeSource = Time_Source.TS_server;

                    try
                    {
                        string DateTime = "";

                        DateTime += paket[7].Substring(0, 2) + "." + paket[7].Substring(2, 2) + "." + paket[7].Substring(4, 2) + " ";
                        DateTime += paket[8].Substring(0, 2) + ":" + paket[8].Substring(2, 2) + ":" + paket[8].Substring(4, 2);

                        if (int.Parse(DateTime.Substring(0, 2)) > 0) TerminalPaket.Time = System.DateTime.Parse(DateTime);
                        else TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                    }
                    catch
                    {
                        TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                        TerminalPaket.TimeSource = Time_Source.TS_server;
                        TerminalPaket.GPSData.gps_time = false;
                        result = false;
                    }

                    // Coordinates use the same character positions as Razbor_TR102, read here from
                    // fields 9 and 10.
                    if (paket[9].Length > 2) TerminalPaket.GPSData.Longitude = int.Parse(paket[9].Substring(1, 3)) + double.Parse(paket[9].Substring(4, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + paket[9].Substring(7, 4)) / 60.0; else TerminalPaket.GPSData.Longitude = 0.0;
                    if (paket[9][0] == 'W') TerminalPaket.GPSData.Longitude = TerminalPaket.GPSData.Longitude * -1;

                    if (paket[10].Length > 2) TerminalPaket.GPSData.Latitude = int.Parse(paket[10].Substring(1, 2)) + double.Parse(paket[10].Substring(3, 2) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator + paket[10].Substring(6, 4)) / 60.0; else TerminalPaket.GPSData.Latitude = 0;
                    if (paket[10][0] == 'S') TerminalPaket.GPSData.Latitude = TerminalPaket.GPSData.Latitude * -1;

                    if (paket[11].Length > 0) TerminalPaket.GPSData.Altitude = double.Parse(paket[11], cult.NumberFormat); else TerminalPaket.GPSData.Speed = 0;
                    // An empty speed, direction or satellite field falls back to 0, while an empty
                    // HDOP field leaves HDOP at its default.
                    if (paket[12].Length > 0) TerminalPaket.GPSData.Speed = double.Parse(paket[12], cult.NumberFormat) * 1.852; else TerminalPaket.GPSData.Speed = 0;
                    if (paket[13].Length > 0) TerminalPaket.GPSData.Direction = double.Parse(paket[13], cult.NumberFormat); else TerminalPaket.GPSData.Direction = 0;
                    if (paket[14].Length > 0) TerminalPaket.GPSData.TrackedSatellites = byte.Parse(paket[14]); else TerminalPaket.GPSData.TrackedSatellites = 0;
                    if (paket[15].Length > 0) TerminalPaket.GPSData.HDOP = double.Parse(paket[15], cult.NumberFormat);

                    // Field 16 may carry a suffix after an asterisk. The part before it is divided
                    // by 100, so 1245 gives 12.45.
                    string[] freeAIN = paket[16].Split('*');
                    if (freeAIN[0].Length > 0) TerminalPaket.TerminalInfo.IntPower = double.Parse(freeAIN[0], cult.NumberFormat) / 100.0;
                }

                if (paket[0][2] == 'i')
                {
                    if (paket[5].Length > 0) TerminalPaket.TerminalInfo.IntPower = double.Parse(paket[5], cult.NumberFormat) / 100.0;

                    // The i layout gets no time from its fields, so the current UTC time is used
                    // with the server as source.
                    TerminalPaket.Time = System.DateTime.Now.ToUniversalTime();
                    TerminalPaket.TimeSource = Time_Source.TS_server;

                    try
                    {
                        // Splitting on double quotes puts each quoted cell record at an odd index
                        // (1, 3, 5 and so on), which is why the index steps by two. Each record
                        // gives MCC and MNC in decimal, LAC and cell ID in hexadecimal, and RSSI
                        // from its sixth value, skipping the fifth. For example, the record
                        // 100,2,1A2B,3C4D,x,-70 yields LAC 6699, cell ID 15437 and RSSI -70.
                        string[] cells = buf.Split('\"');
                        int cellIndex = 1;

                        TerminalPaket.GSMData = new GSM_Data();
                        TerminalPaket.GSMData.Cells = new System.Collections.Generic.List<CellIDinfo>();

                        for (; ; )
                        {
                            if (cellIndex >= cells.Length) break;

                            string[] cell = cells[cellIndex].Split(',');
                            CellIDinfo CI = new CellIDinfo();
                            CI.MCC = int.Parse(cell[0]);
                            CI.MNC = int.Parse(cell[1]);
                            CI.LAC = Convert.ToInt32(cell[2], 16);
                            CI.CellID = Convert.ToInt32(cell[3], 16);
                            CI.RSSI = int.Parse(cell[5]);
                            TerminalPaket.GSMData.Cells.Add(CI);
                            cellIndex += 2;
                        }
                    }
                    catch { }
                }
            }
            catch (Exception err)
            {
                result = false;
                goErrorEvent(err);
            }

            return result;
        }
    }
}
