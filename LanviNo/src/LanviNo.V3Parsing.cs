/*
 * Decodes one binary terminal packet held in `data` into a `Terminal_Paket`. It checks a header
 * byte, reads a 16-bit end position and the packet type, and takes an IMEI for two of the types.
 * It then walks a chain of blocks, each made of an id byte, a length byte and tag-length-value
 * entries. Block ids 0x1F, 0x2F, 0x3F, 0x4F and 0x5F fill the info, GPS, GSM, IO and extended
 * parts of the packet. The absolute cursor `I`, the in-block offset `j` and the `result` flag are
 * shared by every block. The info block has to come before the GPS block for a GPS time source to
 * carry over into the GPS data.
 */
using System;

namespace LanviNo {
    public partial class LanviNo {
        /// <summary>
        /// Fills the out packet step by step as blocks are decoded. It returns true only if every
        /// block and entry was consumed and every time field parsed. It returns false on a bad
        /// header byte, a length past the array, an unknown block id, an entry that advances
        /// nothing, an overshooting block or any exception. The out parameter always holds the
        /// packet created first, so after a false return the caller may get a partly filled packet.
        /// </summary>
        public bool Razbor_V3(byte[] data, out Terminal_Paket TerminalPaket) {
            // A recoverable problem, such as an unparsable time or a block whose entries run past
            // its declared length, clears this flag but lets decoding go on. Hard errors return
            // false at once.
            bool result = true;
            TerminalPaket = new Terminal_Paket();

            // This check runs before the try block, so an exception here is not routed to
            // goErrorEvent by the catch below.
            if (data[1] > 0x01) {
                result = false;
                return result;
            }

            try {
                // The protocol type comes from byte 2 through V3_WhatProtocol.
                TerminalPaket.ProtocolType = V3_WhatProtocol(data[2]);

                // Big-endian 16-bit value from bytes 3 and 4; for example 0x01, 0x2C gives 300.
                // The block loop compares it with the absolute cursor `I`, so it acts as the end
                // position within `data` and not as a payload length counted from some later
                // offset.
                int protocolLength = data[3] * 256 + data[4];
                // Only a value beyond the array is rejected here. A value equal to data.Length is
                // allowed.
                if (protocolLength > data.Length) return false;

                // `I` is the absolute read position and starts on the packet type byte.
                int I = 5;
                // Types 0x5D and 0x5E carry an 8-byte IMEI right after the type byte, while 0x5A
                // and 0x5B do not. Any other type is marked unknown, but its blocks are still
                // decoded.
                switch (data[5]) {
                    case 0x5D: { //'Текущие данные
                            TerminalPaket.PakType = PaketType.PT_current;
                            // The converted digits of bytes 6 to 13 are joined in order into one
                            // string.
                            string str = ConvertBCDtoStr(data[6]) +
                                    ConvertBCDtoStr(data[7]) +
                                    ConvertBCDtoStr(data[8]) +
                                    ConvertBCDtoStr(data[9]) +
                                    ConvertBCDtoStr(data[10]) +
                                    ConvertBCDtoStr(data[11]) +
                                    ConvertBCDtoStr(data[12]) +
                                    ConvertBCDtoStr(data[13]);
                            // The first character of the joined digits is dropped before the
                            // string is stored as the IMEI.
                            TerminalPaket.TerminalInfo.IMEI = str.Substring(1);
                            // Skips the eight IMEI bytes. Together with the I++ after the switch,
                            // the first block then starts at byte 14.
                            I += 8;
                        }
                        break;
                    case 0x5E: { // 'Пакет BlackBox
                            TerminalPaket.PakType = PaketType.PT_BlackBox;
                            string str = ConvertBCDtoStr(data[6]) +
                                    ConvertBCDtoStr(data[7]) +
                                    ConvertBCDtoStr(data[8]) +
                                    ConvertBCDtoStr(data[9]) +
                                    ConvertBCDtoStr(data[10]) +
                                    ConvertBCDtoStr(data[11]) +
                                    ConvertBCDtoStr(data[12]) +
                                    ConvertBCDtoStr(data[13]);
                            TerminalPaket.TerminalInfo.IMEI = str.Substring(1);
                            I += 8;
                        }
                        break;
                        //Обычный пакет
                    case 0x5A: { // 'Текущие данные
                            // No IMEI follows this type, so the first block starts at byte 6.
                            TerminalPaket.PakType = PaketType.PT_current;
                        }
                        break;
                    case 0x5B: { // 'Пакет BlackBox
                            TerminalPaket.PakType = PaketType.PT_BlackBox;
                        }
                        break;
                    default: {
                            // An unknown type has no IMEI handling, so block decoding starts at
                            // byte 6 as for 0x5A.
                            TerminalPaket.PakType = PaketType.PT_unknown;
                        }
                        break;
                }
                // Steps past the type byte (or the last IMEI byte) onto the first block id.
                I++;

                // Each pass decodes one block and must move `I` forward. A pass that doesn't is
                // caught by the NormalStart check and ends the method.
                while (I < protocolLength) {
                    int NormalStart = I;

                    // Dispatches on the block id byte. An id with no case leaves `I` unchanged,
                    // which the check after the switch turns into a false return.
                    switch (data[I]) {
                        case 0x1F: { // 'Info //---------------------------------
                                // Moves past the block id, reads the block length byte, and leaves
                                // `I` on the first entry. Entry bytes are then read as data[I +
                                // j].
                                I++;
                                int protocolInfoLen = data[I++];

                                // `j` is the offset within the block; entries are read until it
                                // reaches the declared length.
                                int j = 0;
                                while (j < protocolInfoLen) {//Цикл блока TLV
                                    // Remembers where the entry began, so an entry that consumed
                                    // nothing can be detected at the end of the loop.
                                    int NormalInfoStart = j;

                                    // The high nibble of the entry's first byte is the tag. It is
                                    // computed once, before the switch, so after a date entry (tag
                                    // 1, 0xA or 0xB) none of the tag checks below match on the
                                    // bytes that entry moved over.
                                    var Tag = (byte)((data[I + j] & 0xF0) >> 4);

                                    // Date entries are matched on the whole first byte, not only
                                    // its tag nibble; a tag-1 byte other than 0x16 matches nothing
                                    // and ends parsing as an entry with no progress.
                                    switch (data[I + j]) {
                                        //Информация о таймере
                                        case 0x16: {
                                                // Skips the entry byte. Six converted bytes follow
                                                // in day, month, year, hour, minute, second order,
                                                // and "&&" is placed right before the year digits so
                                                // the century can be filled in below.
                                                j++;
                                                string buf = ConvertBCDtoStr(data[I + j++]) + "." +
                                                        ConvertBCDtoStr(data[I + j++]) + ".&&" +
                                                        ConvertBCDtoStr(data[I + j++]) + " " +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                try {
                                                    // Takes four characters from the marker, that is
                                                    // "&&" plus the two year characters, and removes the
                                                    // marker to leave only the year digits. If the
                                                    // string is too short, the exception lands in the
                                                    // catch below.
                                                    string yearText = buf.Substring(buf.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int shortYear = -1;
                                                    if (int.TryParse(yearText, out shortYear)) {
                                                        // Year digits below 90 get "20" as their century.
                                                        // Digits of 90 or more, or ones that don't parse,
                                                        // keep their two-digit form, and DateTime.Parse
                                                        // resolves them under the ru-RU calendar.
                                                        if (shortYear < 90) buf = buf.Replace("&&", "20");
                                                    }
                                                    // Removes any marker that is still there, so only
                                                    // the two-digit year remains in that case.
                                                    buf = buf.Replace("&&", "");
                                                    // Parsed with the ru-RU culture so the
                                                    // day.month.year order is read as day first.
                                                    TerminalPaket.TerminalInfo.TerminalTime =
                                                            DateTime.Parse(buf,
                                                                    System.Globalization.CultureInfo.CreateSpecificCulture(
                                                                            "ru-RU"));
                                                    // A successful terminal-clock entry becomes the
                                                    // packet time. A later date entry in the same or
                                                    // another block overwrites it.
                                                    TerminalPaket.Time = TerminalPaket.TerminalInfo.TerminalTime;
                                                    TerminalPaket.TimeSource = Time_Source.TS_Terminal;
                                                } catch {
                                                    // On any parse failure the packet falls back to the
                                                    // current UTC time with a server source. The
                                                    // method's result is marked false, but decoding goes
                                                    // on.
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    result = false;
                                                }

                                            }
                                            break;
                                        //Информация о данных GPS
                                        case 0xA6: {
                                                j++;
                                                // Same six-byte layout and century handling as entry
                                                // 0x16, but the parsed value only sets the packet
                                                // time and marks GPS as its source.
                                                string buf = ConvertBCDtoStr(data[I + j++]) + "." +
                                                        ConvertBCDtoStr(data[I + j++]) + ".&&" +
                                                        ConvertBCDtoStr(data[I + j++]) + " " +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                try {
                                                    string yearText = buf.Substring(buf.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int shortYear = -1;
                                                    if (int.TryParse(yearText, out shortYear)) {
                                                        if (shortYear < 90) buf = buf.Replace("&&", "20");
                                                    }
                                                    buf = buf.Replace("&&", "");
                                                    TerminalPaket.Time = DateTime.Parse(buf,
                                                            System.Globalization.CultureInfo.CreateSpecificCulture(
                                                                    "ru-RU"));
                                                    // A GPS source set here makes the GPS block, if it
                                                    // comes later, start with gps_time set.
                                                    TerminalPaket.TimeSource = Time_Source.TS_GPS;
                                                } catch {
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    result = false;
                                                }
                                            }
                                            break;
                                        //Информация о результирующих данных
                                        case 0xB6: {
                                                j++;
                                                // Same layout and century handling again. On success
                                                // this entry labels the time as server-sourced, the
                                                // same source the failure branch uses.
                                                string buf = ConvertBCDtoStr(data[I + j++]) + "." +
                                                        ConvertBCDtoStr(data[I + j++]) + ".&&" +
                                                        ConvertBCDtoStr(data[I + j++]) + " " +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]) + ":" +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                try {
                                                    string yearText = buf.Substring(buf.LastIndexOf("&&"), 4).Replace("&&", "");
                                                    int shortYear = -1;
                                                    if (int.TryParse(yearText, out shortYear)) {
                                                        if (shortYear < 90) buf = buf.Replace("&&", "20");
                                                    }
                                                    buf = buf.Replace("&&", "");
                                                    TerminalPaket.Time = DateTime.Parse(buf,
                                                            System.Globalization.CultureInfo.CreateSpecificCulture(
                                                                    "ru-RU"));
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                } catch {
                                                    TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                                    TerminalPaket.TimeSource = Time_Source.TS_server;
                                                    result = false;
                                                }
                                            }
                                            break;
                                    }

                                    //Информация о состоянии корпуса
                                    if (Tag == 2) {
                                        // The case state is a single byte: the low nibble is the
                                        // value, and no length follows.
                                        TerminalPaket.TerminalInfo.CaseOpen = data[I + j] & 0x0F;
                                        j++;
                                    }

                                    //Информация о состоянии трекера
                                    if (Tag == 3) {
                                        // For this tag the low nibble gives the byte count (1 to
                                        // 4) of a big-endian value; for example, length 2 with
                                        // 0x01 0x02 gives 258. Any other length moves past the
                                        // header byte only.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            TerminalPaket.TerminalInfo.State = data[I + j++];
                                        }

                                        if (Len == 2) {
                                            TerminalPaket.TerminalInfo.State = data[I + j++] * 256 + data[I + j++];
                                        }

                                        if (Len == 3) {
                                            TerminalPaket.TerminalInfo.State = data[I + j++] * 65536 + data[I + j++] * 256 + data[
                                                    I + j++];
                                        }

                                        if (Len == 4) {
                                            TerminalPaket.TerminalInfo.State = data[I + j++] * 16777216 + data[I + j++] *
                                                    65536 + data[I + j++] * 256 + data[I + j++];
                                        }
                                    }

                                    //Информация о номере действия
                                    if (Tag == 4) {
                                        // Action number, with the same 1-to-4-byte big-endian
                                        // layout as the tracker state.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            TerminalPaket.TerminalInfo.ActionNumber = data[I + j++];
                                        }

                                        if (Len == 2) {
                                            TerminalPaket.TerminalInfo.ActionNumber = data[I + j++] * 256 + data[I + j++];
                                        }

                                        if (Len == 3) {
                                            TerminalPaket.TerminalInfo.ActionNumber = data[I + j++] * 65536 + data[I + j++] *
                                                    256 + data[I + j++];
                                        }

                                        if (Len == 4) {
                                            TerminalPaket.TerminalInfo.ActionNumber = data[I + j++] * 16777216 + data[I + j++] *
                                                    65536 + data[I + j++] * 256 + data[I + j++];
                                        }
                                    }

                                    //Информация о основном источнике питания
                                    if (Tag == 5) {
                                        // The low nibble must be 2: the first byte's digits give
                                        // whole units and the second byte's digits give
                                        // hundredths. If they convert to "12" and "34", IntPower
                                        // becomes 12 + 34/100 = 12.34. Other lengths move past the
                                        // header byte only.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 2) {
                                            TerminalPaket.TerminalInfo.IntPower = int.Parse(ConvertBCDtoStr(data[I + j++]));
                                            TerminalPaket.TerminalInfo.IntPower += double.Parse(ConvertBCDtoStr(data[
                                                    I + j++])) / 100;
                                        }
                                    }

                                    //Информация о внешнем источнике питания
                                    if (Tag == 6) {
                                        // External supply voltage, with the same two-byte
                                        // whole-and-hundredths layout as the main supply.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 2) {
                                            TerminalPaket.TerminalInfo.ExtPower = int.Parse(ConvertBCDtoStr(data[I + j++]));
                                            TerminalPaket.TerminalInfo.ExtPower += double.Parse(ConvertBCDtoStr(
                                                    data[I + j++])) / 100;
                                        }
                                    }

                                    //Информация о количестве перезагрузок
                                    if (Tag == 7) {
                                        // Restart count, with the same 1-to-4-byte big-endian
                                        // layout as the tracker state.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            TerminalPaket.TerminalInfo.RestartCount = data[I + j++];
                                        }

                                        if (Len == 2) {
                                            TerminalPaket.TerminalInfo.RestartCount = data[I + j++] * 256 + data[I + j++];
                                        }

                                        if (Len == 3) {
                                            TerminalPaket.TerminalInfo.RestartCount = data[I + j++] * 65536 + data[I + j++] *
                                                    256 + data[I + j++];
                                        }

                                        if (Len == 4) {
                                            TerminalPaket.TerminalInfo.RestartCount = data[I + j++] * 16777216 + data[I + j++] *
                                                    65536 + data[I + j++] * 256 + data[I + j++];
                                        }

                                        // The flag is only ever set to true here. A count of zero
                                        // leaves it as it was.
                                        if (TerminalPaket.TerminalInfo.RestartCount > 0) TerminalPaket.TerminalInfo.Restarted = true;
                                    }

                                    // An entry whose first byte matched no case or tag (for
                                    // example tag 0, 8 or 9) has not moved `j`. The whole packet
                                    // is rejected rather than looping on it forever.
                                    if (NormalInfoStart == j) {
                                        //'Ошибка разбора пакета
                                        return false;
                                    }
                                }
                                // Entries that ran past the declared block length mark the result
                                // false. The cursor still moves by the declared length below.
                                if (protocolInfoLen < j) result = false;
                                // The next block starts where the length byte says, whatever `j`
                                // reached.
                                I += protocolInfoLen; //Переходим к следующему блоку
                            }
                            break;
                        case 0x2F: { // 'GPS //-------------------------------
                                // Each GPS block starts with fresh GPS data, so a second GPS block
                                // replaces the first.
                                TerminalPaket.GPSData = new GPS_Data();
                                // Carries over a GPS time source set by an earlier info block
                                // entry 0xA6.
                                if (TerminalPaket.TimeSource == Time_Source.TS_GPS) TerminalPaket.GPSData.gps_time = true;
                                I++;
                                int protocolGPSLen = data[I++];

                                int j = 0;
                                while (j < protocolGPSLen) {//Цикл блока TLV
                                    int NormalGPSInfoStart = j;

                                    var Tag = (byte)((data[I + j] & 0xF0) >> 4);

                                    if (Tag == 1) {
                                        //Время получения местоположения
                                        j++;
                                        // Skips the entry byte and builds day.month.year
                                        // hour:minute:second from six converted bytes. There is no
                                        // century marker here, and the text is parsed under the
                                        // current culture rather than ru-RU.
                                        string buf = ConvertBCDtoStr(data[I + j++]) + "." +
                                                ConvertBCDtoStr(data[I + j++]) + "." +
                                                ConvertBCDtoStr(data[I + j++]) + " " +
                                                ConvertBCDtoStr(data[I + j++]) + ":" +
                                                ConvertBCDtoStr(data[I + j++]) + ":" +
                                                ConvertBCDtoStr(data[I + j++]);
                                        try {
                                            // A successful parse overrides any packet time set by
                                            // the info block and marks the time as coming from
                                            // GPS.
                                            TerminalPaket.Time = DateTime.Parse(buf);
                                            TerminalPaket.GPSData.gps_time = true;
                                            TerminalPaket.TimeSource = Time_Source.TS_GPS;
                                        } catch {
                                            TerminalPaket.Time = DateTime.Now.ToUniversalTime();
                                            TerminalPaket.GPSData.gps_time = false;
                                            TerminalPaket.TimeSource = Time_Source.TS_server;
                                            result = false;
                                        }
                                    }

                                    if (Tag == 2) {
                                        //Статус GPS
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 0) TerminalPaket.GPSData.State = GPSstate.GPS_off;
                                        if (Len == 1) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
                                        if (Len == 2) TerminalPaket.GPSData.State = GPSstate.GPS_init;
                                        if (Len == 3) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
                                    }

                                    if (Tag == 3) {
                                        //Источник данных GPS
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 0) TerminalPaket.GPSData.Source = GPSsource.GPS;
                                        if (Len == 1) TerminalPaket.GPSData.Source = GPSsource.GLONASS;
                                        if (Len == 2) TerminalPaket.GPSData.Source = GPSsource.GPS_GLONASS;
                                    }

                                    if (Tag == 4) {
                                        //Координаты
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            double sign = 1;
                                            // In the latitude sign byte, a high nibble of 1 means
                                            // a negative value. The whole byte is used up by the
                                            // sign.
                                            if ((data[I + j++] & 0xF0) == 0x10) sign = -1;
                                            double buf = 0;
                                            // Whole degrees of latitude come from the digits of
                                            // one byte.
                                            buf = double.Parse(ConvertBCDtoStr(data[I + j++]));
                                            string sBuf = ConvertBCDtoStr(data[I + j++]);
                                            // The minutes string gets the current culture's
                                            // separator so that double.Parse, which also uses the
                                            // current culture, reads the last two bytes as the
                                            // fraction.
                                            sBuf += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            // Minutes become degrees by dividing by 60. If the
                                            // degree byte converts to "55" and the minute bytes to
                                            // "45", "12", "34", then 45.1234 / 60 = 0.752057, and
                                            // the latitude is 55.752057 before the sign is
                                            // applied.
                                            buf += double.Parse(sBuf) / 60;
                                            TerminalPaket.GPSData.Latitude = buf * sign;
                                            sign = 1;
                                            // The longitude sign byte is not consumed yet: its
                                            // high nibble is the sign and its low nibble is the
                                            // leading degree digit, which is read next.
                                            if ((data[I + j] & 0xF0) == 0x10) sign = -1;
                                            // The low nibble of the sign byte and the following
                                            // byte together give the longitude degree digits.
                                            sBuf = ConvertBCDtoStr((byte)(data[I + j++] & 0x0F));
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            double sBuf2 = double.Parse(sBuf);
                                            sBuf = ConvertBCDtoStr(data[I + j++]);
                                            sBuf += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            // Longitude minutes use the same three-byte layout and
                                            // the same division by 60 as latitude.
                                            sBuf2 += double.Parse(sBuf) / 60;
                                            TerminalPaket.GPSData.Longitude = sBuf2 * sign;
                                            sBuf = ConvertBCDtoStr(data[I + j++]);
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            // Two bytes of digits in tenths; if they convert to
                                            // "01" and "23", the speed is 123 / 10 = 12.3.
                                            TerminalPaket.GPSData.Speed = double.Parse(sBuf) / 10;
                                            sBuf = ConvertBCDtoStr(data[I + j++]);
                                            sBuf += ConvertBCDtoStr(data[I + j++]);
                                            // The heading is also two bytes of digits in tenths.
                                            TerminalPaket.GPSData.Direction = double.Parse(sBuf) / 10;
                                            // Big-endian 16-bit value with an offset of 1000; for
                                            // example, 0x03 0xE8 = 1000 gives an altitude of 0,
                                            // and raw 0 gives -1000.
                                            TerminalPaket.GPSData.Altitude = data[I + j++] * 256 + data[I + j++] - 1000;
                                        }
                                    }

                                    if (Tag == 0xA) {
                                        //MDOP
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            TerminalPaket.GPSData.MDOP = data[I + j++] / 10d;
                                        }

                                        if (Len == 2) {
                                            TerminalPaket.GPSData.MDOP = (data[I + j++] * 256 + data[I + j++]) / 10d;
                                        }
                                    }

                                    // The satellite count sits in the low five bits of the entry
                                    // byte itself. That is why both tag nibbles 0xC and 0xD lead
                                    // here: header bytes 0xC0 to 0xDF cover counts 0 to 31.
                                    if (Tag == 0xC || Tag == 0xD) {
                                        //Видимые спутники
                                        TerminalPaket.GPSData.VisibleSatellites = (byte)(data[I + j++] & 0x1F);
                                    }

                                    // Tracked satellites, using the same five-bit encoding over
                                    // header bytes 0xE0 to 0xFF.
                                    if (Tag == 0xE || Tag == 0xF) {
                                        //Отслеживаемые спутники
                                        TerminalPaket.GPSData.TrackedSatellites = (byte)(data[I + j++] & 0x1F);
                                    }

                                    if (NormalGPSInfoStart == j) {
                                        // 'Ошибка разбора пакета
                                        return false;
                                    }
                                }
                                if (protocolGPSLen < j) result = false;
                                I += protocolGPSLen; //Переходим к следующему блоку
                            }
                            break;
                        case 0x3F: { // 'GSM //-------------------------------
                                // Each GSM block starts with fresh GSM data, so a later GSM block
                                // replaces an earlier one.
                                TerminalPaket.GSMData = new GSM_Data();
                                I++;
                                int protocolGSMLen = data[I++];

                                int j = 0;
                                while (j < protocolGSMLen) {//Цикл блока TLV
                                    int NormalGSMInfoStart = j;

                                    var Tag = (byte)((data[I + j] & 0xF0) >> 4);

                                    if (Tag == 1) { //'Состояние GSM - информация
                                        //Статус GSM-модема
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 0) TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
                                        if (Len == 1) TerminalPaket.GSMData.State = GSMstate.GSM_none;
                                        if (Len == 2) TerminalPaket.GSMData.State = GSMstate.GSM_voice;
                                        if (Len == 3) TerminalPaket.GSMData.State = GSMstate.GSM_CSD;
                                        if (Len == 4) TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
                                        if (Len == 5) TerminalPaket.GSMData.State = GSMstate.GSM_wait;
                                    }

                                    if (Tag == 2) { //'Состояние GSM - информация
                                        //# ошибок GSM
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        if (Len == 1) {
                                            TerminalPaket.GSMData.Errors = data[I + j++];
                                        }

                                        if (Len == 2) {
                                            TerminalPaket.GSMData.Errors = data[I + j++] * 256 + data[I + j++];
                                        }

                                        if (Len == 3) {
                                            TerminalPaket.GSMData.Errors = data[I + j++] * 65536 + data[I + j++] * 256 + data[I + j++];
                                        }

                                        if (Len == 4) {
                                            TerminalPaket.GSMData.Errors = data[I + j++] * 16777216 + data[I + j++] * 65536 + data[I + j++] *
                                                    256 + data[I + j++];
                                        }
                                    }

                                    // The low five bits of the entry byte are scaled to a
                                    // percentage: 31 gives 100, 0 gives 0, and 16 gives about
                                    // 51.6.
                                    if (Tag == 0xC || Tag == 0xD) {
                                        //Уровень сигнала GSM
                                        TerminalPaket.GSMData._GSMStrength = (data[I + j++] & 31) * 100d / 31d;
                                    }

                                    if (NormalGSMInfoStart == j) {
                                        //'Ошибка разбора пакета
                                        return false;
                                    }
                                }
                                if (protocolGSMLen < j) result = false;
                                I += protocolGSMLen; //Переходим к следующему блоку
                            }
                            break;
                        case 0x4F: { // 'IO //-----------------------------
                                // Each IO block starts with fresh IO data, so its input, output
                                // and analog lists begin empty.
                                TerminalPaket.IOData = new IO_Data();
                                I++;
                                int protocolIOLen = data[I++];

                                int j = 0;
                                while (j < protocolIOLen) {//Цикл блока TLV
                                    int NormalIOInfoStart = j;

                                    var Tag = (byte)((data[I + j] & 0xF0) >> 4);

                                    if (Tag == 1) {//'Информация о простых входах
                                        DigitUnitsData du;
                                        // The low nibble is the number of bitmap bytes (1 to 4)
                                        // that follow. Each byte becomes an 8-character binary
                                        // string with leading zeros, and the bits are numbered
                                        // from the most significant bit of the first byte.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        //Простые входы до 8 штук, 1 байт
                                        if (Len == 1) {
                                            string s = "";
                                            // Example: 0x81 becomes "10000001", which adds inputs
                                            // 0 and 7. Only set bits are added as entries; cleared
                                            // bits add nothing.
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            for (int i = 0; i < 8; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Inputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые входы до 16 штук, 2 байта
                                        if (Len == 2) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            // The second byte's bits follow the first, so its most
                                            // significant bit is input 8.
                                            s = s + sBuf;
                                            for (int i = 0; i < 16; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Inputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые входы до 24 штук, 3 байта
                                        if (Len == 3) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            for (int i = 0; i < 24; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Inputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые входы до 32 штук, 4 байта
                                        if (Len == 4) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            for (int i = 0; i < 32; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Inputs.Add(du);
                                                }
                                            }
                                        }
                                    }

                                    if (Tag == 2) { //'Информация о простых выходах
                                        DigitUnitsData du;
                                        // Outputs use the same 1-to-4-byte bitmap layout and
                                        // numbering as the inputs above.
                                        byte Len = (byte)(data[I + j++] & 0x0F);
                                        //Простые выходы до 8 штук, 1 байт
                                        if (Len == 1) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            for (int i = 0; i < 8; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Outputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые выходы до 16 штук, 2 байта
                                        if (Len == 2) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            for (int i = 0; i < 16; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Outputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые выходы до 24 штук, 3 байта
                                        if (Len == 3) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            for (int i = 0; i < 24; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Outputs.Add(du);
                                                }
                                            }
                                        }
                                        //Простые выходы до 32 штук, 4 байта
                                        if (Len == 4) {
                                            string s = "";
                                            s = Convert.ToString(data[I + j++], 2);
                                            while (s.Length < 8) s = '0' + s;
                                            string sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            sBuf = "";
                                            sBuf = Convert.ToString(data[I + j++], 2);
                                            while (sBuf.Length < 8) sBuf = '0' + sBuf;
                                            s = s + sBuf;
                                            for (int i = 0; i < 32; i++) {
                                                if (s[i] == '1') {
                                                    du = new DigitUnitsData(i, true);
                                                    TerminalPaket.IOData.Outputs.Add(du);
                                                }
                                            }
                                        }
                                    }

                                    if (Tag == 0xC || Tag == 0xD) { //'Информация о АЦП
                                        AnalogUnitsData au;
                                        // The channel number is the low five bits of the header
                                        // byte, so tag nibbles 0xC and 0xD together give channels
                                        // 0 to 31. Two bytes of digits follow, in hundredths: "12"
                                        // and "34" give 12.34.
                                        byte n = (byte)(data[I + j++] & 0x1F);
                                        string sAit = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]);
                                        double DAit = double.Parse(sAit) / 100;
                                        au = new AnalogUnitsData(n, DAit);
                                        TerminalPaket.IOData.AnalogInputs.Add(au);
                                    }

                                    if (NormalIOInfoStart == j) {
                                        //'Ошибка разбора пакета
                                        return false;
                                    }
                                }
                                if (protocolIOLen < j) result = false;
                                I += protocolIOLen; //Переходим к следующему блоку
                            }
                            break;
                        case 0x5F: { // 'Extended //----------------------------
                                // Each extended block starts with a fresh entry collection. If
                                // nothing is added, it is set to null after the loop.
                                TerminalPaket.ExtendedData = new Extended_Data();
                                I++;
                                int protocolExtendedLen = data[I++];
                                int j = 0;
                                TerminalPaket.ExtendedData = new Extended_Data();

                                while (j < protocolExtendedLen) {//Цикл блока TLV
                                    int NormalExtendedInfoStart = j;

                                    var Tag = (byte)((data[I + j] & 0xF0) >> 4);

                                    if (Tag == 1) {//'Информация счетчиков
                                        Extends_Counter ec;
                                        // The low nibble selects the entry kind: 0 to 9 are
                                        // counters and 10 is an RFID. Values 11 to 15 move past
                                        // this header byte only.
                                        byte cnt_id = (byte)(data[I + j++] & 0x0F);

                                        if (cnt_id < 10) {
                                            // A length byte follows, then that many bytes of
                                            // big-endian value.
                                            int cnt_Len = data[I + j++];
                                            long cnt_Val = 0;
                                            // Every byte but the last is weighted by 256 to the
                                            // power of its place. With length 3 and bytes 01 02 03
                                            // this gives 65536 + 512 + 3 = 66051. A length of 0 or
                                            // 1 reads exactly one byte.
                                            for (int i = cnt_Len - 1; i > 0; i--) {
                                                cnt_Val += (long)(Math.Pow(256, i) * data[I + j++]);
                                            }
                                            cnt_Val += (long)data[I + j++];
                                            ec = new Extends_Counter();
                                            ec.Extend_Type = ExtendType.ET_Counter;
                                            ec.CounterId = cnt_id;
                                            ec.Value = cnt_Val;
                                            TerminalPaket.ExtendedData.Add(ec);
                                        }

                                        // The RFID value uses the same length-prefixed big-endian
                                        // layout as the counters.
                                        if (cnt_id == 10) {
                                            int cnt_Len = data[I + j++];
                                            long cnt_Val = 0;
                                            for (int i = cnt_Len - 1; i > 0; i--) {
                                                cnt_Val += (long)(Math.Pow(256, i) * data[I + j++]);
                                            }
                                            cnt_Val += (long)(data[I + j++]);
                                            Extends_RFID1 ExtendsRFID1 = new Extends_RFID1();
                                            ExtendsRFID1.Extend_Type = ExtendType.ET_RFID1;
                                            ExtendsRFID1.RFID = cnt_Val;
                                            TerminalPaket.ExtendedData.Add(ExtendsRFID1);
                                        }
                                    }

                                    if (Tag == 2) { //'Информация от CAN//-------------------------------
                                        // The low nibble names the peripheral. Only 0x01 is
                                        // decoded as CAN.
                                        byte can_periph = (byte)(data[I + j++] & 0x0F);
                                        // The CAN entry carries its own length byte. Peripherals
                                        // other than 0x01, and CAN entries of a length not decoded
                                        // here, are skipped by that length.
                                        byte Len = (byte)data[I + j++];
                                        if (can_periph == 0x01) { //Проверка на CAN
                                            if (Len != 0x1C && Len != 0x14) j += Len;
                                                                  //Новый CAN_10
                                            if (Len == 0x1C) {
                                                Extends_CAN ecan = new Extends_CAN();
                                                ecan.Extend_Type = ExtendType.ET_CAN;
                                                // The 28-byte CAN layout is read in this order:
                                                // speed 1, throttle 1, fuel counter 6, tank level 1,
                                                // RPM 2, axle load 4, engine hours 6, mileage 6,
                                                // temperature 1.
                                                ecan.Speed = data[I + j++];
                                                ecan.Gas = data[I + j++];
                                                string cBuf = ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                // The fuel counter is six bytes of digits in tenths;
                                                // digits "000000012345" give 1234.5.
                                                ecan.FuelCounter = double.Parse(cBuf) / 10;
                                                ecan.FuelTank = data[I + j++];
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]);
                                                // RPM is the plain decimal value of two bytes of
                                                // digits.
                                                int RPM = int.Parse(cBuf);
                                                ecan.RPM = RPM;
                                                // A zero first axle byte means no axle data, and all
                                                // four axle bytes are skipped. Otherwise the high
                                                // nibble is the axle number and the low nibble is
                                                // the overlap count.
                                                if (data[I + j] != 0x00) {
                                                    CAN_NagruzkaOsi cno = new CAN_NagruzkaOsi();
                                                    cno.AxisNumb = (data[I + j] & 0xF0) >> 4;
                                                    cno.OverlapCount = data[I + j++] & 0x0F;
                                                    // The axle weight is a big-endian 24-bit value in
                                                    // tenths; for example, 0x00 0x27 0x10 = 10000 gives
                                                    // 1000.0.
                                                    cno.Weight = (data[I + j++] * 65536 + data[I + j++] * 256 + data[I + j++]) /
                                                            10d;
                                                    ecan.NagruzkaOsi = cno;
                                                } else {
                                                    j++;
                                                    j++;
                                                    j++;
                                                    j++;
                                                }
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                // Engine hours are six bytes of digits in
                                                // hundredths.
                                                ecan.MotoHoursCounter = double.Parse(cBuf) / 100;
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                // Mileage is six bytes of digits in hundredths.
                                                ecan.Probeg = double.Parse(cBuf) / 100;
                                                // The temperature byte carries an offset of 40, so
                                                // raw 80 gives 40 and raw 0 gives -40.
                                                ecan.Temp = data[I + j++] - 40;
                                                TerminalPaket.ExtendedData.Add(ecan);
                                            }
                                            //Старый CAN_1.0
                                            if (Len == 0x14) {
                                                // The fields below are read in the 28-byte layout,
                                                // so the position is put back at the end of the
                                                // 20 bytes the entry declares.
                                                int canStart = j;
                                                Extends_CAN ecan = new Extends_CAN();
                                                ecan.Extend_Type = ExtendType.ET_CAN;
                                                ecan.Speed = data[I + j++];
                                                ecan.Gas = data[I + j++];
                                                string cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                ecan.FuelCounter = double.Parse(cBuf) / 10;
                                                ecan.FuelTank = data[I + j++];
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]);
                                                int RPM = int.Parse(cBuf);
                                                ecan.RPM = RPM;
                                                if (data[I + j] != 0x00) {
                                                    CAN_NagruzkaOsi cno = new CAN_NagruzkaOsi();
                                                    cno.AxisNumb = (data[I + j] & 0xF0) >> 4;
                                                    cno.OverlapCount = data[I + j++] & 0x0F;
                                                    cno.Weight = (data[I + j++] * 65536 + data[I + j++] * 256 + data[I + j++]) /
                                                            10d;
                                                    ecan.NagruzkaOsi = cno;
                                                } else {
                                                    j++;
                                                    j++;
                                                    j++;
                                                    j++;
                                                }
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                ecan.MotoHoursCounter = double.Parse(cBuf) / 100;
                                                cBuf = ConvertBCDtoStr(data[I + j++]) + ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]) +
                                                        ConvertBCDtoStr(data[I + j++]);
                                                ecan.Probeg = double.Parse(cBuf) / 100;
                                                ecan.Temp = data[I + j++] - 40;
                                                TerminalPaket.ExtendedData.Add(ecan);
                                                j = canStart + Len;
                                            }
                                        } else {
                                            // A non-CAN peripheral's entry is skipped by its
                                            // declared length.
                                            j += Len;
                                        }
                                    }

                                    if (Tag == 3) {
                                        // The low nibble selects the sensor model; only model 5 is
                                        // decoded, and other models move past this header byte
                                        // only.
                                        byte dutmod_id = (byte)(data[I + j++] & 0x0F);
                                        if (dutmod_id == 5) {
                                            {
                                                Extends_DUTstrelaD232 dut_ec = new Extends_DUTstrelaD232();
                                                dut_ec.Extend_Type = ExtendType.ET_DUTstrelaD232;
                                                dut_ec.Temp = data[I + j++];
                                                // Unlike the rest of the packet, these two-byte
                                                // fields are little-endian: 0x10 0x27 gives 16 +
                                                // 39*256 = 10000.
                                                dut_ec.Value = data[I + j++] + data[I + j++] * 256;
                                                dut_ec.Freq = data[I + j++] + data[I + j++] * 256;
                                                TerminalPaket.ExtendedData.Add(dut_ec);
                                            }
                                        }
                                    }

                                    if (NormalExtendedInfoStart == j) {
                                        //'Ошибка разбора пакета
                                        return false;
                                    }
                                }
                                // An extended block that produced no entries leaves ExtendedData
                                // null, so later code sees no extended part at all.
                                if (TerminalPaket.ExtendedData != null) {
                                    if (TerminalPaket.ExtendedData.list.Count == 0) TerminalPaket.ExtendedData = null;
                                }
                                // Entries that ran past the declared block length mark the result
                                // false; the cursor still moves by the declared length.
                                if (protocolExtendedLen < j) result = false;
                                I += protocolExtendedLen; //Переходим к следующему блоку
                            }
                            break;
                    }

                    // No case matched the block id, so the cursor didn't move. The packet is
                    // rejected here instead of looping on the same byte.
                    if (NormalStart == I) {
                        return false;
                    }
                }
            } catch (Exception e) {
                // Reads past the end of a truncated array and number or date strings that fail to
                // parse end up here. The partly filled packet stays in the out parameter.
                result = false;
                // The exception is handed to goErrorEvent instead of being rethrown to the caller.
                this.goErrorEvent(e);
            }

            // True only if no step above cleared the flag.
            return result;
        }
    }
}
