/*
 * Turns raw terminal bytes into packet objects: one method decodes a single typed extension block
 * at a given offset, the other decodes a complete fixed-layout AT packet. Most numeric fields are
 * packed decimal, one digit per nibble. The code rebuilds them as text and then parses that text,
 * inserting the current culture's currency decimal separator where a fraction starts. The block
 * decoder returns an extension object or null, and can instead mark a restart on the packet passed
 * by reference. The packet decoder fills a new Terminal_Paket and reports failure through
 * goErrorEvent and a false return. Both rely on exceptions to reject short or malformed input.
 */
using System;
using System.Runtime.InteropServices;//inc dllimport
using System.Collections; // ArrayList
using System.Collections.Generic; // List
using System.Security.Cryptography;

namespace LanviNo
{
  public partial class LanviNo
  {
    /// <summary>
    /// Decodes one extension block whose type byte is at data[start], with its payload following,
    /// and returns the matching Extends subclass. It returns null for an unknown type, an empty
    /// block, a rejected value or any exception. Type 0x04 also returns null but sets restart
    /// fields on TerminalPaket. Offsets are fixed per type, so a block shorter than its layout
    /// throws IndexOutOfRangeException, which the outer catch turns into null.
    /// </summary>
    private Extends Razbor_1E(byte[] data, int start, int len, ref Terminal_Paket TerminalPaket)
    {
      Extends retExtend = null;
      byte extendType = 0;
      try
      {
        // extendType
        extendType = data[start];
        // A 0xFF first payload byte marks an empty block for every type, including the restart
        // marker 0x04, so this check runs before dispatch.
        if (data[start + 1] == 0xFF) return null;
        string TempStr = "";
        switch (extendType)
        {
          case 0x01:  // данные состояния CAN шины
            if (data[start + 1] == 0xFF) return null;
            // Each field below is decoded on its own; a malformed field falls back to its own
            // default instead of rejecting the whole block.
            retExtend = new Extends_CAN();

            #region Новый протокол 1Е канбас
            Extends_CAN canExtend = (Extends_CAN)retExtend;
            retExtend.Extend_Type = ExtendType.ET_CAN;
            // Speed takes three BCD digits: the low nibble of byte 1 and both nibbles of byte 2.
            // Bytes 0x01,0x23 give "123" and Speed 123. Any nibble above 9 leaves Speed at 0.
            int highNibble = (data[start + 1] & 0xF0) >> 4;
            int lowNibble = data[start + 1] & 0x0F;
            string digits = "";
            if (lowNibble > 9) canExtend.Speed = 0; else
            {
              digits = lowNibble.ToString();
              highNibble = (data[start + 2] & 0xF0) >> 4;
              lowNibble = data[start + 2] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend.Speed = 0; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend.Speed = int.Parse(digits);
                }
                catch
                {
                  canExtend.Speed = 0;
                }
              }
            }

            // Gas uses the same three-digit layout in bytes 3 and 4.
            digits = "";
            highNibble = (data[start + 3] & 0xF0) >> 4;
            lowNibble = data[start + 3] & 0x0F;
            if (lowNibble > 9) canExtend.Gas = 0; else
            {
              digits = lowNibble.ToString();
              highNibble = (data[start + 4] & 0xF0) >> 4;
              lowNibble = data[start + 4] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend.Gas = 0; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend.Gas = int.Parse(digits);
                }
                catch
                {
                  canExtend.Gas = 0;
                }
              }
            }

            // FuelCounter is ten integer digits in bytes 5 to 9, then byte 10 with 0xF in its high
            // nibble as the decimal point and one fraction digit in its low nibble. -1 acts as an
            // error flag: parsing happens only while the field is still 0, and a flagged or
            // unparsable value ends as 0. Bytes 00 00 01 23 45 F6 give "0000012345.6", so 12345.6.
            digits = "";
            highNibble = (data[start + 5] & 0xF0) >> 4;
            lowNibble = data[start + 5] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.FuelCounter = -1;
            digits = highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 6] & 0xF0) >> 4;
            lowNibble = data[start + 6] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.FuelCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 7] & 0xF0) >> 4;
            lowNibble = data[start + 7] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.FuelCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 8] & 0xF0) >> 4;
            lowNibble = data[start + 8] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.FuelCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 9] & 0xF0) >> 4;
            lowNibble = data[start + 9] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.FuelCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 10] & 0xF0) >> 4;
            lowNibble = data[start + 10] & 0x0F;
            // The current culture's currency decimal separator is appended so that double.Parse,
            // which also reads the current culture, sees the following digit as a fraction.
            if (highNibble != 0x0F) canExtend.FuelCounter = -1; else digits += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            if (lowNibble > 9) canExtend.FuelCounter = -1; else digits += lowNibble.ToString();
            if (canExtend.FuelCounter == 0)
            {
              try
              {
                canExtend.FuelCounter = double.Parse(digits);
              }
              catch
              {
                canExtend.FuelCounter = 0;
              }
            }
            else
              canExtend.FuelCounter = 0;

            // FuelTank is three digits from the low nibble of byte 11 and both nibbles of byte 12,
            // laid out as for Speed.
            digits = "";
            highNibble = (data[start + 11] & 0xF0) >> 4;
            lowNibble = data[start + 11] & 0x0F;
            if (lowNibble > 9) canExtend.FuelTank = 0; else
            {
              digits = lowNibble.ToString();
              highNibble = (data[start + 12] & 0xF0) >> 4;
              lowNibble = data[start + 12] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend.FuelTank = 0; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend.FuelTank = int.Parse(digits);
                }
                catch
                {
                  canExtend.FuelTank = 0;
                }
              }
            }

            // RPM is four digits from both nibbles of bytes 13 and 14, so 0x12,0x34 give 1234.
            digits = "";
            highNibble = (data[start + 13] & 0xF0) >> 4;
            lowNibble = data[start + 13] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.RPM = 0; else
            {
              digits = highNibble.ToString() + lowNibble.ToString();
              highNibble = (data[start + 14] & 0xF0) >> 4;
              lowNibble = data[start + 14] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend.RPM = 0; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend.RPM = int.Parse(digits);
                }
                catch
                {
                  canExtend.RPM = 0;
                }
              }
            }

            // Axle load: the low nibble of byte 15 is the axle number and the high nibble of byte
            // 16 the overlap count. Then come five weight digits (low nibble of byte 16, bytes 17
            // and 18), the 0xF point nibble and one fraction digit in byte 19. Bytes 03 25 67 89
            // F4 give axle 3, count 2, weight 56789.4. Any bad nibble clears ok, and NagruzkaOsi
            // becomes null rather than a partial object.
            digits = "";
            bool ok = true;
            CAN_NagruzkaOsi NagruzkaOsi = new CAN_NagruzkaOsi();
            highNibble = (data[start + 15] & 0xF0) >> 4;
            lowNibble = data[start + 15] & 0x0F;
            if (lowNibble > 9) ok = false; else NagruzkaOsi.AxisNumb = lowNibble;
            highNibble = (data[start + 16] & 0xF0) >> 4;
            lowNibble = data[start + 16] & 0x0F;
            if (highNibble > 9) ok = false; else NagruzkaOsi.OverlapCount = highNibble;
            if (lowNibble > 9) ok = false; else digits = lowNibble.ToString();
            highNibble = (data[start + 17] & 0xF0) >> 4;
            lowNibble = data[start + 17] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) ok = false; else digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 18] & 0xF0) >> 4;
            lowNibble = data[start + 18] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) ok = false; else digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 19] & 0xF0) >> 4;
            lowNibble = data[start + 19] & 0x0F;
            if (highNibble != 0x0F) ok = false; else digits += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            if (lowNibble > 9) ok = false; else digits += lowNibble.ToString();
            if (ok)
            {
              try
              {
                NagruzkaOsi.Weight = double.Parse(digits);
              }
              catch
              {
                NagruzkaOsi.Weight = 0;
              }
              canExtend.NagruzkaOsi = NagruzkaOsi;
            }
            else
              canExtend.NagruzkaOsi = null;

            // Engine hours: eight digits in bytes 20 to 23, a ninth in the high nibble of byte 24,
            // the 0xF point in its low nibble, then two fraction digits in byte 25. Bytes 00 00 12
            // 34 5F 67 give 12345.67. This uses the same -1 flag scheme as FuelCounter.
            digits = "";
            highNibble = (data[start + 20] & 0xF0) >> 4;
            lowNibble = data[start + 20] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.MotoHoursCounter = -1;
            digits = highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 21] & 0xF0) >> 4;
            lowNibble = data[start + 21] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.MotoHoursCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 22] & 0xF0) >> 4;
            lowNibble = data[start + 22] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.MotoHoursCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 23] & 0xF0) >> 4;
            lowNibble = data[start + 23] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.MotoHoursCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 24] & 0xF0) >> 4;
            lowNibble = data[start + 24] & 0x0F;
            if (highNibble > 9) canExtend.MotoHoursCounter = -1; else digits += highNibble.ToString();
            if (lowNibble != 0x0F) canExtend.MotoHoursCounter = -1; else digits += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            highNibble = (data[start + 25] & 0xF0) >> 4;
            lowNibble = data[start + 25] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.MotoHoursCounter = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            if (canExtend.MotoHoursCounter == 0)
            {
              try
              {
                canExtend.MotoHoursCounter = double.Parse(digits);
              }
              catch
              {
                canExtend.MotoHoursCounter = 0;
              }
            }
            else
              canExtend.MotoHoursCounter = 0;

            // Probeg: eight digits in bytes 26 to 29, the 0xF point in the high nibble of byte 30,
            // then three fraction digits (low nibble of byte 30 and byte 31). Bytes 00 01 23 45 F6
            // 78 give 12345.678. This uses the same -1 flag scheme.
            digits = "";
            highNibble = (data[start + 26] & 0xF0) >> 4;
            lowNibble = data[start + 26] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.Probeg = -1;
            digits = highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 27] & 0xF0) >> 4;
            lowNibble = data[start + 27] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.Probeg = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 28] & 0xF0) >> 4;
            lowNibble = data[start + 28] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.Probeg = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 29] & 0xF0) >> 4;
            lowNibble = data[start + 29] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.Probeg = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 30] & 0xF0) >> 4;
            lowNibble = data[start + 30] & 0x0F;
            if (highNibble != 0x0F) canExtend.Probeg = -1; else digits += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            if (lowNibble > 9) canExtend.Probeg = -1; else digits += lowNibble.ToString();
            highNibble = (data[start + 31] & 0xF0) >> 4;
            lowNibble = data[start + 31] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) canExtend.Probeg = -1;
            digits += highNibble.ToString() + lowNibble.ToString();
            if (canExtend.Probeg == 0)
            {
              try
              {
                canExtend.Probeg = double.Parse(digits);
              }
              catch
              {
                canExtend.Probeg = 0;
              }
            }
            else
              canExtend.Probeg = 0;


            // Bytes 32 to 35 are not read. The temperature sign is the high nibble of byte 36: 0xE
            // adds a minus sign, 0xC means positive, and any other value sets Temp to -40. Three
            // digits follow from the low nibble of byte 36 and byte 37, so 0xE1,0x23 give -123.
            highNibble = (data[start + 36] & 0xF0) >> 4;
            lowNibble = data[start + 36] & 0x0F;
            digits = "";
            if (highNibble == 0x0E)
              digits = "-"; else
              if (highNibble != 0x0C) canExtend.Temp = -40;  //  Temp на самом деле дефолтный
            if (canExtend.Temp != -100 && lowNibble < 10)
            {
              digits += lowNibble.ToString();
              highNibble = (data[start + 37] & 0xF0) >> 4;
              lowNibble = data[start + 37] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend.Temp = -40; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend.Temp = int.Parse(digits);
                }
                catch
                {
                  canExtend.Temp = -40;
                }
              }
            }

            break;
            #endregion
      case 0x02:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_Counter();
             
            // Type 0x02 yields counter 1; payload 00 00 00 01 00 00 gives 65536.
            retExtend.Extend_Type = ExtendType.ET_Counter;
            ((Extends_Counter)retExtend).CounterId = 1;
            long counter = 0;
            // The six counter bytes are a 48-bit value, highest byte first, as TranzCodingCounter
            // writes them.
            counter = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + ((long)data[start + 4] << 16) + ((long)data[start + 5] << 8) + data[start + 6];
            ((Extends_Counter)retExtend).Value = counter;            
            break;
          case 0x03:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_Counter();
            
            retExtend.Extend_Type = ExtendType.ET_Counter;
            ((Extends_Counter)retExtend).CounterId = 2;
            // Type 0x03 is counter 2, with the same six-byte big-endian layout as type 0x02.
            long counter2 = 0;
            counter2 = ((long)data[start + 1] << 40) + ((long)data[start + 2] << 32) + ((long)data[start + 3] << 24) + ((long)data[start + 4] << 16) + ((long)data[start + 5] << 8) + data[start + 6];
            ((Extends_Counter)retExtend).Value = counter2;            
            break;
          // Restart marker: no extension object is created, so retExtend stays null and the caller
          // sees only the restart flag and a count of 1 on the packet passed by reference.
          case 0x04: TerminalPaket.TerminalInfo.Restarted = true;
            TerminalPaket.TerminalInfo.RestartCount=1;
            break;
          case 0x05:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_DUTstrelaD232();
            Extends_DUTstrelaD232 DUTstrelaExtend = (Extends_DUTstrelaD232)retExtend;
            retExtend.Extend_Type = ExtendType.ET_DUTstrelaD232;
            // Temp is the raw byte 1. Value and Freq are 16-bit little-endian pairs, low byte
            // first, so bytes 0x10,0x27 give 0x2710 = 10000.
            DUTstrelaExtend.Temp = data[start + 1];
            DUTstrelaExtend.Value = data[start + 3] * 256 + data[start + 2];
            DUTstrelaExtend.Freq = data[start + 5] * 256 + data[start + 4];
            break;
          case 0x06:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_CAN();

            #region Новый протокол 1Е Данные_CAN_статус
            Extends_CAN canExtend2 = (Extends_CAN)retExtend;
            retExtend.Extend_Type = ExtendType.ET_CAN;

            // Type 0x06 carries FuelTank in bytes 1 and 2 and the axle load in bytes 3 to 7. These
            // use the same nibble layouts as type 0x01 uses at bytes 11 to 19.
            digits = "";
            highNibble = (data[start + 1] & 0xF0) >> 4;
            lowNibble = data[start + 1] & 0x0F;
            if (lowNibble > 9) canExtend2.FuelTank = 0; else
            {
              digits = lowNibble.ToString();
              highNibble = (data[start + 2] & 0xF0) >> 4;
              lowNibble = data[start + 2] & 0x0F;
              if (highNibble > 9 || lowNibble > 9) canExtend2.FuelTank = 0; else
              {
                digits += highNibble.ToString() + lowNibble.ToString();
                try
                {
                  canExtend2.FuelTank = int.Parse(digits);
                }
                catch
                {
                  canExtend2.FuelTank = 0;
                }
              }
            }

            digits = "";
            ok = true;
            CAN_NagruzkaOsi NagruzkaOsi2 = new CAN_NagruzkaOsi();
            highNibble = (data[start + 3] & 0xF0) >> 4;
            lowNibble = data[start + 3] & 0x0F;
            if (lowNibble > 9) ok = false; else NagruzkaOsi2.AxisNumb = lowNibble;
            highNibble = (data[start + 4] & 0xF0) >> 4;
            lowNibble = data[start + 4] & 0x0F;
            if (highNibble > 9) ok = false; else NagruzkaOsi2.OverlapCount = highNibble;
            if (lowNibble > 9) ok = false; else digits = lowNibble.ToString();
            highNibble = (data[start + 5] & 0xF0) >> 4;
            lowNibble = data[start + 5] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) ok = false; else digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 6] & 0xF0) >> 4;
            lowNibble = data[start + 6] & 0x0F;
            if (highNibble > 9 || lowNibble > 9) ok = false; else digits += highNibble.ToString() + lowNibble.ToString();
            highNibble = (data[start + 7] & 0xF0) >> 4;
            lowNibble = data[start + 7] & 0x0F;
            if (highNibble != 0x0F) ok = false; else digits += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
            if (lowNibble > 9) ok = false; else digits += lowNibble.ToString();
            if (ok)
            {
              try
              {
                NagruzkaOsi2.Weight = double.Parse(digits);
              }
              catch
              {
                NagruzkaOsi2.Weight = 0;
              }
              canExtend2.NagruzkaOsi = NagruzkaOsi2;
            }
            else
              canExtend2.NagruzkaOsi = null;
            #endregion
            #region неизвестный формат
            // A first payload byte of 0x0B discards the result after decoding, so this type then
            // returns null.
            if (data[start + 1] == 0x0B) retExtend = null;
            #endregion
            break;

          case 0x07:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_CAN();

            Extends_CAN canExtend3 = (Extends_CAN)retExtend;
            retExtend.Extend_Type = ExtendType.ET_CAN;

            #region Новый протокол 1Е Данные_FMS test
            // The fuel level arrives as five ASCII characters in bytes 1 to 5. If an 'h' or 'H'
            // appears after the first character, the text before the first such letter is read as
            // hex, so "1Fh  " gives 31. An empty or one-digit prefix is padded to two digits
            // first.
            string fuelText = "";
            int index_H=-1;
            int charIndex = 0;
            //ищем hex
            for (charIndex = 0; charIndex < 5; charIndex++)
            {
              // Convert.ToChar maps each byte to the same code point, so only ASCII text forms
              // digits the parsers accept.
              fuelText = fuelText + System.Convert.ToChar(data[start + 1 + charIndex]);//предполагается наличие 'h' не далее 5 байт в начале стринги
              if ((fuelText[charIndex] == 'h') || (fuelText[charIndex] == 'H')) 
              {
                // index_H keeps the last position found, and only whether it is above 0 matters,
                // so a lone 'h' at position 0 falls to the decimal branch.
                index_H = charIndex; 
              }
            }
            if (index_H > 0)
            {
              string[] fuelParts = fuelText.Split('H', 'h');
              if (fuelParts[0].Length == 0) fuelParts[0] = "00";
              if (fuelParts[0].Length == 1) fuelParts[0] = "0" + fuelParts[0];
              byte b = System.Convert.ToByte(fuelParts[0], 16); 
              canExtend3.FuelTank = b;
            }
            else
            {//десятичный вариант запятая?
              // Decimal form: the trimmed text is cut at the first comma and the integer part is
              // parsed, so "45,3 " gives 45. Anything int.Parse rejects reaches the outer catch,
              // and the block returns null.
              fuelText = fuelText.Trim();
              string[] fuelParts = fuelText.Split(',');
              canExtend3.FuelTank = int.Parse(fuelParts[0]);
            }
            // Levels above 250 return null instead of an object.
            if (canExtend3.FuelTank > 250)
              retExtend = null;
            #endregion
            break;
          case 0x09:
            if (data[start + 1] == 0xFF) return null;
            retExtend = new Extends_RFID1();
            retExtend.Extend_Type = ExtendType.ET_RFID1;
            // Byte 1 is a type tag that must be 1 to 3. A value of 0 marks an empty reading and
            // larger values are rejected; both return null.
            Byte type = data[start + 1];
            if (  type > 0x03) return null;
            if (type == 0x00) return null;//пустое значение
            
            // The RFID is the concatenated text that ConvertBCDtoStr gives for bytes 2 to 5,
            // parsed as one Int64. A failed parse ends in the outer catch with null.
            TempStr = this.ConvertBCDtoStr(data[start + 2]);
            TempStr += this.ConvertBCDtoStr(data[start + 3]);
            TempStr += this.ConvertBCDtoStr(data[start + 4]);
            TempStr += this.ConvertBCDtoStr(data[start + 5]);
            
            ((Extends_RFID1)retExtend).RFID = Int64.Parse(TempStr);
            break;

          default: retExtend = null; break;
        }
      }
      catch
      {
        // Every failure, including index errors from short buffers and parse errors, reaches
        // callers only as null.
        retExtend = null;
      }
      return retExtend;
    }//private Extends Razbor_1E

    /// <summary>
    /// Decodes a fixed-layout AT packet starting at offset 0 into a fresh Terminal_Paket marked as
    /// current. The out value is created before any parsing, so on failure the caller still gets a
    /// partly filled packet while the method returns false and passes the exception to
    /// goErrorEvent. Fields are read from bytes 1 to 45, and a shorter buffer throws and takes that
    /// path.
    /// </summary>
    private bool Razbor_AT(byte[] data, out Terminal_Paket TerminalPaket)
    {
      bool ret = true; TerminalPaket = new Terminal_Paket();
      TerminalPaket.ProtocolType = Protocol_Type.Morion_AT;
      TerminalPaket.GPSData = new GPS_Data();
      TerminalPaket.GSMData = new GSM_Data();
      TerminalPaket.IOData = new IO_Data();
      try
      {
        bool b = false;
        string TempStr = "";
        string year = "", month = "", day = "", hour = "", min = "", sec = "";
        TerminalPaket.PakType = PaketType.PT_current;

        #region Разбор IMEI номера

        //35 - IMEI
        TempStr = "";
        // IMEI: the texts ConvertBCDtoStr gives for bytes 1 to 5 are appended to a fixed
        // five-digit prefix.
        for (int i = 1; i < 6; i++)
        {
          TempStr += ConvertBCDtoStr(data[i]);
        }
        TerminalPaket.TerminalInfo.IMEI = "35204" + TempStr;
        //На данный момент номер действия (пакета) может иметь значения 0 - прием координат, 1 - Телефонный звонок, 2 - СМС, 3 – Нажатие кнопки, 4 – прием UNIT, 5 – прием CAN 
        TerminalPaket.TerminalInfo.ActionNumber = byte.Parse(ConvertBCDtoStr(data[6]));
        #endregion
        #region Разбор широты
        // Latitude: byte 7 equal to 0x01 makes it negative, byte 8 holds the degrees, and bytes 9
        // to 11 hold the minutes with the point after byte 9's text. Strings "55", "45", "12",
        // "34" give 55 + 45.1234/60, about 55.75206.
        int xx = 1;
        if (data[7] == 0x01) xx = -1;
        double TempLatitude = 0;
        TempLatitude = double.Parse(ConvertBCDtoStr(data[8]));
        TempStr = ConvertBCDtoStr(data[9]);
        TempStr += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
        TempStr += ConvertBCDtoStr(data[10]);
        TempStr += ConvertBCDtoStr(data[11]);
        TempLatitude += double.Parse(TempStr) / 60;
        TerminalPaket.GPSData.Latitude = TempLatitude * xx;
        #endregion
        #region Разбор долготы
        // Longitude: the high nibble of byte 12 is the sign flag (1 is negative). Its low nibble
        // and byte 13 form the degrees, and bytes 14 to 16 the minutes, combined as for latitude.
        xx = 1;
        int byteTemp = data[12] & 0xF0;
        byteTemp >>= 4;
        if (byteTemp == 0x01) xx = -1;
        byteTemp = data[12] & 0x0F;
        double TempLongitude = 0;
        TempStr = this.ConvertBCDtoStr((byte)(byteTemp));
        TempStr += ConvertBCDtoStr(data[13]);
        TempLongitude = double.Parse(TempStr);
        TempStr = ConvertBCDtoStr(data[14]);
        TempStr += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;
        TempStr += ConvertBCDtoStr(data[15]);
        TempStr += ConvertBCDtoStr(data[16]);
        TempLongitude += double.Parse(TempStr) / 60;
        TerminalPaket.GPSData.Longitude = TempLongitude * xx;
        #endregion

        #region Разбор даты и времени
        // Date and time come from bytes 17 to 22 in year, month, day, hour, minute, second order.
        // They are joined into text that DateTime.Parse reads under the current culture.
        year = ConvertBCDtoStr(data[17]);
        month = ConvertBCDtoStr(data[18]);
        day = ConvertBCDtoStr(data[19]);
        hour = ConvertBCDtoStr(data[20]);
        min = ConvertBCDtoStr(data[21]);
        sec = ConvertBCDtoStr(data[22]);
        TempStr = year + "." + month + "." + day + " " + hour + ":" + min + ":" + sec;
        try
        {
          // The top three bits of byte 32 give the GPS state, 0 to 3; values 4 to 7 leave the
          // state untouched. Only a valid fix marks the time as GPS time.
          byteTemp = data[32] & 0xE0;
          byteTemp >>= 5;
          if (byteTemp == 0x00) TerminalPaket.GPSData.State = GPSstate.GPS_init;
          if (byteTemp == 0x01) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
          if (byteTemp == 0x02) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
          if (byteTemp == 0x03) TerminalPaket.GPSData.State = GPSstate.GPS_off;
          if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
          {
            TerminalPaket.GPSData.gps_time = true;
            TerminalPaket.TimeSource = Time_Source.TS_GPS;
          }
          else
            TerminalPaket.TimeSource = Time_Source.TS_Terminal;
          TerminalPaket.Time = DateTime.Parse(TempStr);
        }
        catch
        {
          // If the time text cannot be parsed, the server's UTC clock is used and the GPS-time
          // flag set above is cleared. The GPS state already read is kept.
          TerminalPaket.Time = DateTime.Now.ToUniversalTime();
          TerminalPaket.TimeSource = Time_Source.TS_server;
          TerminalPaket.GPSData.gps_time = false;
        }
        #endregion
        #region Разбор Скорости
        // Speed: the texts for bytes 23 and 24 are joined and the point is inserted after the
        // third character, so "012345" becomes "012.345" and reads as 12.345.
        TempStr = ConvertBCDtoStr(data[23]);
        TempStr += ConvertBCDtoStr(data[24]);
        TempStr = TempStr.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        TerminalPaket.GPSData.Speed = double.Parse(TempStr);
        #endregion
        #region Разбор направления
        // Direction uses the same text layout as speed, taken from bytes 25 and 26.
        TempStr = ConvertBCDtoStr(data[25]);
        TempStr += ConvertBCDtoStr(data[26]);
        TempStr = TempStr.Insert(3, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        TerminalPaket.GPSData.Direction = double.Parse(TempStr);
        #endregion
        #region Разбор высоты над уровнем моря
        // Altitude: the high nibble of byte 27 is the sign flag. Its low nibble and bytes 28 and
        // 29 give the whole-number digits, with no fraction.
        xx = 1;
        byteTemp = data[27] & 0xF0;
        byteTemp >>= 4;
        if (byteTemp == 0x01) xx = -1;
        byteTemp = data[27] & 0x0F;

        TempStr = this.ConvertBCDtoStr((byte)(byteTemp));
        TempStr += ConvertBCDtoStr(data[28]);
        TempStr += ConvertBCDtoStr(data[29]);
        TerminalPaket.GPSData.Altitude = double.Parse(TempStr) * xx;
        #endregion
        #region Разбор количества видимых и активных спутников
        TerminalPaket.GPSData.VisibleSatellites = byte.Parse(ConvertBCDtoStr(data[30]));
        TerminalPaket.GPSData.TrackedSatellites = byte.Parse(ConvertBCDtoStr(data[31]));
        #endregion
        #region Состояния терминала
        // The low five bits of byte 32 are the terminal state; the top three bits of the same byte
        // were read above as the GPS state.
        byteTemp = data[32] & 0x1F;
        TerminalPaket.TerminalInfo.State = (byte)byteTemp;
        #endregion
        #region Разбор Уровня GSM сигнала
        // The value 99 means an unknown signal. Otherwise the 0 to 31 reading is scaled to a
        // percentage, 31 giving 100 and 15 about 48.39.
        if (data[33] == 99) TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
        else
        {
          TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
          TerminalPaket.GSMData._GSMStrength = data[33] * 100.0 / 31.0;
        }
        #endregion
        #region Разбор входов и выходов
        TempStr = "";
        // Byte 34 becomes an eight-character binary string, most significant bit first, padded
        // with leading zeros.
        TempStr = System.Convert.ToString(data[34], 2);
        while (TempStr.Length < 8)
        {
          TempStr = "0" + TempStr;
        }
        // The loop walks from the string's last character (bit 0) up to bit 6 and numbers the
        // inputs from 10. So 0x05 ("00000101") gives input 10 on, 11 off and 12 on. Bit 7 is
        // skipped.
        int inputNumber = 10;
        //два не используемых входа нужно еще и передвинуть - не существующие старшие - вверх
        for (int i = 7; i > 0; i--)
        {
          DigitUnitsData D_Data_in = new DigitUnitsData(inputNumber++, b = TempStr[i] == '1' ? true : false);
          TerminalPaket.IOData.Inputs.Add(D_Data_in);
        }
        #region Разбор Аналоговых входов
        // Each analog input is four digits from two bytes, with the point after the second
        // character, so "1234" reads as 12.34. Inputs 1 to 3 come from bytes 35 to 40 in pairs.
        TempStr = ConvertBCDtoStr(data[35]);
        TempStr += ConvertBCDtoStr(data[36]);
        TempStr = TempStr.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        AnalogUnitsData A_pin1 = new AnalogUnitsData(1, double.Parse(TempStr));
        TerminalPaket.IOData.AnalogInputs.Add(A_pin1);

        TempStr = ConvertBCDtoStr(data[37]);
        TempStr += ConvertBCDtoStr(data[38]);
        TempStr = TempStr.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        AnalogUnitsData A_pin2 = new AnalogUnitsData(2, double.Parse(TempStr));
        TerminalPaket.IOData.AnalogInputs.Add(A_pin2);

        TempStr = ConvertBCDtoStr(data[39]);
        TempStr += ConvertBCDtoStr(data[40]);
        TempStr = TempStr.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        AnalogUnitsData A_pin3 = new AnalogUnitsData(3, double.Parse(TempStr));
        TerminalPaket.IOData.AnalogInputs.Add(A_pin3);
        #endregion

        #region Работа с цифровыми выходами
        TempStr = "";
        TempStr = System.Convert.ToString(data[41], 2);
        while (TempStr.Length < 8)
        {
          TempStr = "0" + TempStr;
        }
        // Outputs take bits 0 to 5 of byte 41, numbered 2 to 7; bits 6 and 7 are skipped.
        inputNumber = 2;
        for (int i = 7; i > 1; i--)
        {
          DigitUnitsData D_Data_in = new DigitUnitsData(inputNumber++, b = TempStr[i] == '1' ? true : false);
          TerminalPaket.IOData.Outputs.Add(D_Data_in);
        }
        #endregion
        #endregion
        #region Разбор питания
        // Internal and external supply voltages use the analog input layout, from bytes 42-43 and
        // 44-45.
        TempStr = ConvertBCDtoStr(data[42]);
        TempStr += ConvertBCDtoStr(data[43]);
        TempStr = TempStr.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        TerminalPaket.TerminalInfo.IntPower = double.Parse(TempStr);
        TempStr = ConvertBCDtoStr(data[44]);
        TempStr += ConvertBCDtoStr(data[45]);
        TempStr = TempStr.Insert(2, System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator);
        TerminalPaket.TerminalInfo.ExtPower = double.Parse(TempStr);
        #endregion
      }
      catch (Exception ex)
      {
        // Any exception stops decoding at that point, so fields not yet reached keep their
        // defaults, and the error is handed to goErrorEvent.
        ret = false; goErrorEvent(ex);
      }
      return ret;
    }//private bool Razbor_AT(byte[] data, out Terminal_Paket TerminalPaket)
  }//public class LanviNo

}
