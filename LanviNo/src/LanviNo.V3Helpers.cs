/*
 * Translates between Protocol_Type values and the one-byte protocol codes of the V3 format, and
 * writes the IMEI and time fields of an outgoing V3 record into a caller-supplied byte buffer at a
 * given offset. The two protocol mappings are inverse tables over the same twenty codes, 0x01 to
 * 0x14. Each field writer puts a tag byte at index and the field's data after it. V3_GetIMEI
 * returns the next free offset, but the time writers return nothing, so the caller must advance by
 * 7 bytes after V3_GetTimeTI and by 5 after V3_1_GetTimeTI.
 */
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Net.Sockets;
using System.Timers;
using LanviNo;

namespace LanviNo
{
    public partial class LanviNo
    {
        #region V3

        /// <summary>
        /// The codes are not the enum's own numeric values: Fort_V3 is 0x01 in Protocol_Type but is
        /// written as 0x11 here, so a Protocol_Type must not be cast straight to a byte. Unknown
        /// and any unlisted value give 0.
        /// </summary>
        private byte V3_GetProtocol(Protocol_Type ptype)
        {
            byte res = 0;
            switch (ptype)
            {
                case Protocol_Type.Fort_1x: res = 0x01; break;
                case Protocol_Type.Fort_2x: res = 0x02; break;
                case Protocol_Type.Morion_AT: res = 0x03; break;
                case Protocol_Type.TR102: res = 0x04; break;
                case Protocol_Type.AutoTrecker: res = 0x05; break;
                case Protocol_Type.BM: res = 0x06; break;
                case Protocol_Type.Hiton: res = 0x07; break;
                case Protocol_Type.NUC51: res = 0x08; break;
                case Protocol_Type.Granit: res = 0x09; break;
                case Protocol_Type.Locarus: res = 0x0a; break;
                case Protocol_Type.Fort_V3_1: res = 0x0b; break;
                case Protocol_Type.TR151: res = 0x0c; break;
                case Protocol_Type.TR203: res = 0x0d; break;
                case Protocol_Type.FM4: res = 0x0e; break;
                case Protocol_Type.ITx8: res = 0x0f; break;
                case Protocol_Type.AVL: res = 0x10; break;
                case Protocol_Type.Fort_V3: res = 0x11; break;
                case Protocol_Type.t2B: res = 0x12; break;
                case Protocol_Type.TK102: res = 0x13; break;
                case Protocol_Type.GH12: res = 0x14; break;
            }

            return res;
        }

        /// <summary>
        /// Inverse of V3_GetProtocol: each code from 0x01 to 0x14 returns the type that
        /// V3_GetProtocol maps to it, so a round trip keeps the type. 0x00 and anything above 0x14
        /// give Unknown.
        /// </summary>
        private Protocol_Type V3_WhatProtocol(byte type)
        {
            switch (type)
            {
                case 0x00: return Protocol_Type.Unknown;
                case 0x01: return Protocol_Type.Fort_1x;
                case 0x02: return Protocol_Type.Fort_2x;
                case 0x03: return Protocol_Type.Morion_AT;
                case 0x04: return Protocol_Type.TR102;
                case 0x05: return Protocol_Type.AutoTrecker;
                case 0x06: return Protocol_Type.BM;
                case 0x07: return Protocol_Type.Hiton;
                case 0x08: return Protocol_Type.NUC51;
                case 0x09: return Protocol_Type.Granit;
                case 0x0a: return Protocol_Type.Locarus;
                case 0x0b: return Protocol_Type.Fort_V3_1;
                case 0x0c: return Protocol_Type.TR151;
                case 0x0d: return Protocol_Type.TR203;
                case 0x0e: return Protocol_Type.FM4;
                case 0x0f: return Protocol_Type.ITx8;
                case 0x10: return Protocol_Type.AVL;
                case 0x11: return Protocol_Type.Fort_V3;
                case 0x12: return Protocol_Type.t2B;
                case 0x13: return Protocol_Type.TK102;
                case 0x14: return Protocol_Type.GH12;
                default: return Protocol_Type.Unknown;
            }
        }

        /// <summary>
        /// Returns the offset just past what it wrote: with index 10 that is 19 when the IMEI is
        /// included and 11 when only the tag byte is written.
        /// </summary>
        private int V3_GetIMEI(Terminal_Paket TerminalPaket, ref byte[] data, int index)
        {
            int _index = index + 1;
            try
            {
                // The IMEI is sent only for Fort_1x, Fort_2x and Fort_V3, after a restart, and
                // when an IMEI is known. Tag 0x5E or 0x5D then marks black-box or current data
                // with an IMEI, and 0x5B or 0x5A marks the same without one.
                if ((TerminalPaket.ProtocolType == Protocol_Type.Fort_1x ||
                    TerminalPaket.ProtocolType == Protocol_Type.Fort_2x ||
                    TerminalPaket.ProtocolType == Protocol_Type.Fort_V3)
                    && TerminalPaket.TerminalInfo.Restarted && TerminalPaket.TerminalInfo.IMEI != "")
                {
                    if (TerminalPaket.PakType == PaketType.PT_BlackBox)
                        data[index] = 0x5E;
                    else
                        data[index] = 0x5D;

                    // A 15-character IMEI becomes eight bytes: the first character padded with
                    // "0", then seven pairs from positions 1 to 14. A shorter string makes
                    // Substring throw, which leads to the catch below.
                    string _IMEI = TerminalPaket.TerminalInfo.IMEI;
                    data[index + 1] = ConvertStrtoBCD("0" + _IMEI.Substring(0, 1));
                    data[index + 2] = ConvertStrtoBCD(_IMEI.Substring(1, 2));
                    data[index + 3] = ConvertStrtoBCD(_IMEI.Substring(3, 2));
                    data[index + 4] = ConvertStrtoBCD(_IMEI.Substring(5, 2));
                    data[index + 5] = ConvertStrtoBCD(_IMEI.Substring(7, 2));
                    data[index + 6] = ConvertStrtoBCD(_IMEI.Substring(9, 2));
                    data[index + 7] = ConvertStrtoBCD(_IMEI.Substring(11, 2));
                    data[index + 8] = ConvertStrtoBCD(_IMEI.Substring(13, 2));
                    _index += 8;
                }
                else
                {
                    if (TerminalPaket.PakType == PaketType.PT_BlackBox)
                        data[index] = 0x5B;
                    else
                        data[index] = 0x5A;
                }

                return _index;
            }
            catch
            {
                // Any failure falls back to the bare tag 0x5A with no IMEI, whatever the packet
                // type, and the offset moves one byte forward. Bytes already written past index
                // stay in the buffer.
                data[index] = 0x5A;
                return ++index;
            }
        }

        /// <summary>
        /// Writes seven bytes: a tag, then day, month, two-digit year, hour, minute and second,
        /// each passed to ConvertStrtoBCD as a two-digit string. Errors are swallowed, and any
        /// bytes already written stay in the buffer.
        /// </summary>
        private void V3_GetTimeTI(Terminal_Paket TerminalPaket, ref byte[] data, int index)
        {
            try
            {
                // The four tests below exclude one another. If none matches, the tag byte keeps
                // its old value and MinValue is written as 01.01.01 00:00:00.
                DateTime Time = DateTime.MinValue;
                // Server time gives tag 0xB6 with the packet's Time. GPS gives 0x16 with the
                // terminal's own time when one is set, and 0xA6 with the packet's Time otherwise.
                // A terminal source gives 0x16 with the packet's Time.
                if (TerminalPaket.TimeSource == Time_Source.TS_server)
                {
                    data[index] = 0xB6;
                    Time = TerminalPaket.Time;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_GPS &&
                    TerminalPaket.TerminalInfo.TerminalTime != DateTime.MinValue)
                {
                    data[index] = 0x16;
                    Time = TerminalPaket.TerminalInfo.TerminalTime;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_GPS &&
                    TerminalPaket.TerminalInfo.TerminalTime == DateTime.MinValue)
                {
                    data[index] = 0xA6;
                    Time = TerminalPaket.Time;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_Terminal)
                {
                    data[index] = 0x16;
                    Time = TerminalPaket.Time;
                }

                data[index + 1] = ConvertStrtoBCD(Time.ToString("dd"));
                data[index + 2] = ConvertStrtoBCD(Time.ToString("MM"));
                data[index + 3] = ConvertStrtoBCD(Time.ToString("yy"));
                data[index + 4] = ConvertStrtoBCD(Time.ToString("HH"));
                data[index + 5] = ConvertStrtoBCD(Time.ToString("mm"));
                data[index + 6] = ConvertStrtoBCD(Time.ToString("ss"));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Uses the same choice of time source as V3_GetTimeTI, with tags 0xB4, 0x14, 0xA4 and
        /// 0x14. Here the time is sent as four bytes, so the whole field is five bytes long.
        /// </summary>
        private void V3_1_GetTimeTI(Terminal_Paket TerminalPaket, ref byte[] data, int index)
        {
            try
            {
                DateTime Time = DateTime.MinValue;
                if (TerminalPaket.TimeSource == Time_Source.TS_server)
                {
                    data[index] = 0xB4;
                    Time = TerminalPaket.Time;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_GPS &&
                    TerminalPaket.TerminalInfo.TerminalTime != DateTime.MinValue)
                {
                    data[index] = 0x14;
                    Time = TerminalPaket.TerminalInfo.TerminalTime;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_GPS &&
                    TerminalPaket.TerminalInfo.TerminalTime == DateTime.MinValue)
                {
                    data[index] = 0xA4;
                    Time = TerminalPaket.Time;
                }
                if (TerminalPaket.TimeSource == Time_Source.TS_Terminal)
                {
                    data[index] = 0x14;
                    Time = TerminalPaket.Time;
                }

                // The time is sent as seconds since 1970-01-01 in a 32-bit count, with no
                // adjustment for DateTime.Kind. For example, 2000-01-01 00:00:00 gives 946684800,
                // which is hex 386D4380.
                int TimeInt = (int)(Time - new DateTime(1970, 1, 1)).TotalSeconds;

                // Stored low byte first: 946684800 is written as 80 43 6D 38.
                data[index + 1] = (byte)(TimeInt);
                data[index + 2] = (byte)(TimeInt >> 8);
                data[index + 3] = (byte)(TimeInt >> 16);
                data[index + 4] = (byte)(TimeInt >> 24);
            }
            catch
            {
                // On failure only the four time bytes are cleared; the tag byte chosen above
                // stays.
                data[index + 1] = 0x00;
                data[index + 2] = 0x00;
                data[index + 3] = 0x00;
                data[index + 4] = 0x00;
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Подключился терминал
        /// </summary>
        /// <param name="Num"></param>
        public delegate void TerminalConnectedDelegate(Int64 Num);

        /// <summary>
        /// Оключился терминал
        /// </summary>
        /// <param name="Num"></param>
        public delegate void TerminalDisconnectedDelegate(Int64 Num);

        /// <summary>
        /// Терминалу успешно отправлена команда
        /// </summary>
        /// <param name="Num">номер</param>
        public delegate void TerminalSendedKomDelegate(Int64 Num);
        /// <summary>
        /// Терминалу успешно отправлено текстовое сообщение
        /// </summary>
        /// <param name="Num">номер</param>
        public delegate void TerminalSendedTextDelegate(Int64 Num, string txt);
        /// <summary>
        /// При работе сервера появилась ошибка
        /// </summary>
        /// <param name="err"></param>
        public delegate void onError(Exception err);

        #endregion
    }
}
