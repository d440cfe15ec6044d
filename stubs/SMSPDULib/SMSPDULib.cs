// Stand-in for SMSPDULib (GSM 03.40 SMS PDU library) used by FM_Library's fmGSMModemClass to talk
// to a GSM modem in PDU mode: composes SMS-SUBMIT PDUs (UCS2 or GSM 7-bit) and reads
// SMS-DELIVER / SMS-SUBMIT / SMS-STATUS-REPORT PDUs (UCS2, 8-bit and GSM 7-bit user data).
using System;
using System.Globalization;
using System.Text;

namespace SMSPDULib
{
    public enum SMSType
    {
        REGULAR,
        STATUSREPORT
    }

    public enum SMSDirection
    {
        INCOMING,
        OUTGOING
    }

    public class SMSBase
    {
        public SMSDirection Direction = SMSDirection.INCOMING;
        public string ServiceCenterNumber = "";
        public string PhoneNumber = "";

        /// <summary>
        /// Kind of the PDU in source (hex text, starting with the SMSC length octet): its
        /// message type indicator 2 is a status report, 0 (deliver) and 1 (submit) are messages.
        /// </summary>
        public static SMSType GetSMSType(string source)
        {
            Reader r = new Reader(source);
            r.Skip(r.Octet());
            int first = r.Octet();
            return (first & 0x03) == 0x02 ? SMSType.STATUSREPORT : SMSType.REGULAR;
        }

        // Hex reader over a PDU string.
        internal class Reader
        {
            private readonly string s;
            internal int Pos;
            internal Reader(string source) { s = source.Trim(); }
            internal int Octet()
            {
                int v = int.Parse(s.Substring(Pos, 2), NumberStyles.HexNumber);
                Pos += 2;
                return v;
            }
            internal byte[] Octets(int n)
            {
                byte[] b = new byte[n];
                for (int i = 0; i < n; i++) b[i] = (byte)Octet();
                return b;
            }
            internal void Skip(int octets) { Pos += octets * 2; }
            internal string Rest { get { return Pos >= s.Length ? "" : s.Substring(Pos); } }
        }

        // Address field: length in digits, type of address, BCD digits (or 7-bit text when the
        // type is alphanumeric).
        internal static string ReadAddress(Reader r)
        {
            int len = r.Octet();
            int toa = r.Octet();
            byte[] b = r.Octets((len + 1) / 2);
            if ((toa & 0x70) == 0x50)
                return Gsm7.Decode(b, len * 4 / 7, 0);
            return DecodeBcd(b, toa);
        }

        internal static string DecodeBcd(byte[] b, int toa)
        {
            StringBuilder sb = new StringBuilder();
            if ((toa & 0x70) == 0x10) sb.Append('+');
            foreach (byte x in b)
            {
                int lo = x & 0x0F, hi = x >> 4;
                sb.Append(BcdDigit(lo));
                if (hi != 0x0F) sb.Append(BcdDigit(hi));
            }
            return sb.ToString();
        }

        private static char BcdDigit(int d)
        {
            return d < 10 ? (char)('0' + d) : "*#abc"[d - 10];
        }

        internal static string EncodeAddress(string number)
        {
            bool intl = number.StartsWith("+");
            string digits = intl ? number.Substring(1) : number;
            StringBuilder sb = new StringBuilder();
            sb.Append(digits.Length.ToString("X2"));
            sb.Append(intl ? "91" : "81");
            string d = digits.Length % 2 == 1 ? digits + "F" : digits;
            for (int i = 0; i < d.Length; i += 2)
            {
                sb.Append(d[i + 1]);
                sb.Append(d[i]);
            }
            return sb.ToString();
        }

        // Service centre time stamp: 7 octets of swapped BCD digits (year, month, day, hour,
        // minute, second, zone); the time is returned as written, without the zone.
        internal static DateTime ReadTimeStamp(Reader r)
        {
            byte[] b = r.Octets(7);
            int[] v = new int[7];
            for (int i = 0; i < 6; i++) v[i] = (b[i] & 0x0F) * 10 + (b[i] >> 4);
            try { return new DateTime((v[0] < 70 ? 2000 : 1900) + v[0], v[1], v[2], v[3], v[4], v[5]); }
            catch { return DateTime.MinValue; }
        }
    }

    public class SMS : SMSBase
    {
        public enum SMSEncoding
        {
            _7bit,
            _8bit,
            UCS2
        }

        public string Message = "";
        public TimeSpan ValidityPeriod = new TimeSpan(4, 0, 0, 0);
        public DateTime ServiceCenterTimeStamp = DateTime.MinValue;

        /// <summary>
        /// SMS-SUBMIT PDU as hex text, with an empty SMSC field ("00", the modem's own centre),
        /// relative validity period and the message in the given encoding.
        /// </summary>
        public string Compose(SMSEncoding encoding)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("00");          // SMSC: use the one stored in the modem
            sb.Append("11");          // SMS-SUBMIT, validity period relative
            sb.Append("00");          // message reference set by the modem
            sb.Append(EncodeAddress(PhoneNumber));
            sb.Append("00");          // protocol identifier
            byte[] ud;
            int udl;
            switch (encoding)
            {
                case SMSEncoding.UCS2:
                    sb.Append("08");
                    ud = Encoding.BigEndianUnicode.GetBytes(Message);
                    udl = ud.Length;
                    break;
                case SMSEncoding._8bit:
                    sb.Append("04");
                    ud = Encoding.GetEncoding("iso-8859-1").GetBytes(Message);
                    udl = ud.Length;
                    break;
                default:
                    sb.Append("00");
                    ud = Gsm7.Encode(Message, out udl);
                    break;
            }
            sb.Append(RelativeValidity(ValidityPeriod).ToString("X2"));
            sb.Append(udl.ToString("X2"));
            foreach (byte b in ud) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        // GSM 03.40 9.2.3.12.1 relative validity period octet.
        private static int RelativeValidity(TimeSpan vp)
        {
            double min = vp.TotalMinutes;
            if (min <= 12 * 60) return Math.Max(0, (int)Math.Ceiling(min / 5) - 1);
            if (min <= 24 * 60) return 143 + (int)Math.Ceiling((min - 12 * 60) / 30);
            if (vp.TotalDays <= 30) return 166 + (int)Math.Ceiling(vp.TotalDays);
            return Math.Min(255, 192 + (int)Math.Ceiling(vp.TotalDays / 7));
        }

        /// <summary>
        /// Reads an SMS-DELIVER (incoming) or SMS-SUBMIT (outgoing) PDU from source into sms;
        /// source is left with what follows the PDU.
        /// </summary>
        public static void Fetch(SMS sms, ref string source)
        {
            Reader r = new Reader(source);
            int smscLen = r.Octet();
            if (smscLen > 0)
            {
                int toa = r.Octet();
                sms.ServiceCenterNumber = DecodeBcd(r.Octets(smscLen - 1), toa);
            }
            int first = r.Octet();
            bool udhi = (first & 0x40) != 0;
            if ((first & 0x03) == 0x01)
            {
                sms.Direction = SMSDirection.OUTGOING;
                r.Octet();                                   // message reference
                sms.PhoneNumber = ReadAddress(r);
                r.Octet();                                   // protocol identifier
                int dcs = r.Octet();
                int vpf = (first >> 3) & 0x03;
                if (vpf == 2) sms.ValidityPeriod = FromRelative(r.Octet());
                else if (vpf != 0) r.Skip(7);
                sms.Message = ReadUserData(r, dcs, udhi);
            }
            else
            {
                sms.Direction = SMSDirection.INCOMING;
                sms.PhoneNumber = ReadAddress(r);
                r.Octet();                                   // protocol identifier
                int dcs = r.Octet();
                sms.ServiceCenterTimeStamp = ReadTimeStamp(r);
                sms.Message = ReadUserData(r, dcs, udhi);
            }
            source = r.Rest;
        }

        private static TimeSpan FromRelative(int v)
        {
            if (v <= 143) return TimeSpan.FromMinutes((v + 1) * 5);
            if (v <= 167) return TimeSpan.FromMinutes(12 * 60 + (v - 143) * 30);
            if (v <= 196) return TimeSpan.FromDays(v - 166);
            return TimeSpan.FromDays((v - 192) * 7);
        }

        private static string ReadUserData(Reader r, int dcs, bool udhi)
        {
            int udl = r.Octet();
            int alphabet = (dcs & 0xC0) == 0 ? (dcs >> 2) & 0x03 : ((dcs & 0xF0) == 0xF0 ? (dcs >> 2) & 0x01 : 0);
            if (alphabet == 0)
            {
                byte[] ud = r.Octets((udl * 7 + 7) / 8);
                int skip = 0;
                if (udhi) skip = ((ud[0] + 1) * 8 + 6) / 7;
                string text = Gsm7.Decode(ud, udl, 0);
                return text.Substring(Math.Min(skip, text.Length));
            }
            byte[] data = r.Octets(udl);
            int start = udhi ? data[0] + 1 : 0;
            if (alphabet == 2)
                return Encoding.BigEndianUnicode.GetString(data, start, data.Length - start);
            return Encoding.GetEncoding("iso-8859-1").GetString(data, start, data.Length - start);
        }
    }

    public class SMSStatusReport : SMSBase
    {
        public int MessageReference;
        public DateTime ServiceCenterTimeStamp = DateTime.MinValue;
        public DateTime DischargeTime = DateTime.MinValue;
        /// <summary>
        /// TP-Status: 0 delivered, 0x20-0x3F still trying, 0x40 and up failed.
        /// </summary>
        public int ReportStatus;

        /// <summary>
        /// Reads an SMS-STATUS-REPORT PDU from source into report; source is left with what
        /// follows the PDU.
        /// </summary>
        public static void Fetch(SMSStatusReport report, ref string source)
        {
            Reader r = new Reader(source);
            int smscLen = r.Octet();
            if (smscLen > 0)
            {
                int toa = r.Octet();
                report.ServiceCenterNumber = DecodeBcd(r.Octets(smscLen - 1), toa);
            }
            r.Octet();                                       // first octet
            report.Direction = SMSDirection.INCOMING;
            report.MessageReference = r.Octet();
            report.PhoneNumber = ReadAddress(r);
            report.ServiceCenterTimeStamp = ReadTimeStamp(r);
            report.DischargeTime = ReadTimeStamp(r);
            report.ReportStatus = r.Octet();
            source = r.Rest;
        }
    }

    // GSM 03.38 default alphabet, packed 7-bit.
    internal static class Gsm7
    {
        private const string Basic =
            "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?" +
            "¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string ExtKeys = "\f^{}\\[~]|€";
        private static readonly int[] ExtCodes = { 0x0A, 0x14, 0x28, 0x29, 0x2F, 0x3C, 0x3D, 0x3E, 0x40, 0x65 };

        internal static string Decode(byte[] packed, int septets, int skip)
        {
            StringBuilder sb = new StringBuilder();
            bool esc = false;
            for (int i = skip; i < septets; i++)
            {
                int bit = i * 7;
                int idx = bit / 8, sh = bit % 8;
                int v = packed[idx] >> sh;
                if (sh > 1 && idx + 1 < packed.Length) v |= packed[idx + 1] << (8 - sh);
                v &= 0x7F;
                if (esc)
                {
                    int k = Array.IndexOf(ExtCodes, v);
                    sb.Append(k >= 0 ? ExtKeys[k] : ' ');
                    esc = false;
                }
                else if (v == 0x1B) esc = true;
                else sb.Append(Basic[v]);
            }
            return sb.ToString();
        }

        internal static byte[] Encode(string text, out int septets)
        {
            System.Collections.Generic.List<int> codes = new System.Collections.Generic.List<int>();
            foreach (char ch in text)
            {
                int k = Basic.IndexOf(ch);
                if (k >= 0 && ch != '\u001b') { codes.Add(k); continue; }
                k = ExtKeys.IndexOf(ch);
                if (k >= 0) { codes.Add(0x1B); codes.Add(ExtCodes[k]); continue; }
                codes.Add(Basic.IndexOf('?'));
            }
            septets = codes.Count;
            byte[] packed = new byte[(codes.Count * 7 + 7) / 8];
            for (int i = 0; i < codes.Count; i++)
            {
                int bit = i * 7;
                int idx = bit / 8, sh = bit % 8;
                packed[idx] |= (byte)(codes[i] << sh);
                if (sh > 1) packed[idx + 1] |= (byte)(codes[i] >> (8 - sh));
            }
            return packed;
        }
    }
}
