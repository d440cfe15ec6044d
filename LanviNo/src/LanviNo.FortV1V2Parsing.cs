/*
 * Decodes the fixed-layout binary packets of Fort protocol versions 1.x and 2.x into a
 * Terminal_Paket holding GPS, GSM, input/output and power readings, with most fields stored as
 * digit pairs that ConvertBCDtoStr turns into text and double.Parse or byte.Parse then reads. Both
 * methods read the same offsets from 0 to 52. Razbor_Fort_v2 then also reads up to five extended
 * 0x1E blocks through Razbor_1E. Each method always assigns its out packet first, so a caller gets
 * whatever was filled even when it returns false. Any exception is passed to goErrorEvent instead
 * of being thrown.
 */
using System;
using System.Globalization;

namespace LanviNo
{
	public partial class LanviNo
	{
		/// <summary>
		/// Разбор пакета протокола Fort версии 1.x
		/// </summary>
		private bool Razbor_Fort_v1(byte[] data, out Terminal_Paket TerminalPaket)
		{
			// Stays true unless the time fallback or the outer catch runs; the early return on
			// byte 9 returns false directly.
			bool result = true;
			TerminalPaket = new Terminal_Paket();
			TerminalPaket.GPSData = new GPS_Data();
			TerminalPaket.GSMData = new GSM_Data();
			TerminalPaket.IOData = new IO_Data();
			TerminalPaket.ProtocolType = Protocol_Type.Fort_1x;
			try
			{
				// Inserted as the decimal point into text that double.Parse reads with the current
				// culture.
				string separator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

				// A first byte other than 29 or 45 leaves PakType at its default.
				if (data[0] == 29) TerminalPaket.PakType = PaketType.PT_current;
				if (data[0] == 45) TerminalPaket.PakType = PaketType.PT_BlackBox;

				string text = "";
				for (int index = 1; index < 9; index++)
					text += ConvertBCDtoStr(data[index]);
				// Bytes 1–8 give sixteen digits if each byte gives two, as the Insert positions
				// below assume; the first digit is dropped, leaving fifteen.
				TerminalPaket.TerminalInfo.IMEI = text.Substring(1);

				// Returns false with only the packet type, protocol and IMEI filled in.
				if (data[9] == 255) return false;
				TerminalPaket.TerminalInfo.ActionNumber = byte.Parse(ConvertBCDtoStr(data[9]));

				// широта
				int sign = data[10] == 1 ? -1 : 1;
				double latitude = double.Parse(ConvertBCDtoStr(data[11]));
				text = ConvertBCDtoStr(data[12]) + separator + ConvertBCDtoStr(data[13]) + ConvertBCDtoStr(data[14]);
				// Whole degrees come from byte 11 and minutes from "MM.mmmm" built from bytes
				// 12–14, so "55", "45", "12", "34" give 55 + 45.1234/60 ≈ 55.75206; byte 10 equal
				// to 1 makes the result negative.
				latitude += double.Parse(text) / 60d;
				TerminalPaket.GPSData.Latitude = latitude * sign;

				// долгота
				sign = ((data[15] & 240) >> 4) == 1 ? -1 : 1;
				// The high nibble of byte 15 is the sign flag and the low nibble supplies the
				// leading degree digits ahead of byte 16; minutes follow as for latitude.
				text = ConvertBCDtoStr((byte)(data[15] & 15)) + ConvertBCDtoStr(data[16]);
				double longitude = double.Parse(text);
				text = ConvertBCDtoStr(data[17]) + separator + ConvertBCDtoStr(data[18]) + ConvertBCDtoStr(data[19]);
				longitude += double.Parse(text) / 60d;
				TerminalPaket.GPSData.Longitude = longitude * sign;

				// время
				text = ConvertBCDtoStr(data[20]) + "." + ConvertBCDtoStr(data[21]) + "." + ConvertBCDtoStr(data[22]) + " "
					+ ConvertBCDtoStr(data[23]) + ":" + ConvertBCDtoStr(data[24]) + ":" + ConvertBCDtoStr(data[25]);
				// If the time text fails to parse, the packet gets the server's current UTC time
				// and result becomes false, but decoding goes on. Any GPS state already set here
				// is kept.
				try
				{
					// The top three bits of byte 35 give the GPS state; values 4–7 match no branch
					// and leave State at its default.
					int gpsState = (data[35] & 224) >> 5;
					if (gpsState == 0) TerminalPaket.GPSData.State = GPSstate.GPS_init;
					if (gpsState == 1) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
					if (gpsState == 2) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
					if (gpsState == 3) TerminalPaket.GPSData.State = GPSstate.GPS_off;
					if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
					{
						TerminalPaket.GPSData.gps_time = true;
						TerminalPaket.TimeSource = Time_Source.TS_GPS;
					}
					else TerminalPaket.TimeSource = Time_Source.TS_Terminal;
					TerminalPaket.Time = DateTime.Parse(text);
				}
				catch
				{
					TerminalPaket.Time = DateTime.Now.ToUniversalTime();
					TerminalPaket.GPSData.gps_time = false;
					TerminalPaket.TimeSource = Time_Source.TS_server;
					result = false;
				}

				// скорость и направление
				text = (ConvertBCDtoStr(data[26]) + ConvertBCDtoStr(data[27])).Insert(3, separator);
				// Four digits become three integer and one fractional, so "01" and "25" give
				// "012.5", which is 12.5; direction is read the same way.
				TerminalPaket.GPSData.Speed = double.Parse(text);
				text = (ConvertBCDtoStr(data[28]) + ConvertBCDtoStr(data[29])).Insert(3, separator);
				TerminalPaket.GPSData.Direction = double.Parse(text);

				// высота
				sign = ((data[30] & 240) >> 4) == 1 ? -1 : 1;
				// The high nibble of byte 30 is the sign and the remaining five digits are whole
				// units.
				text = ConvertBCDtoStr((byte)(data[30] & 15)) + ConvertBCDtoStr(data[31]) + ConvertBCDtoStr(data[32]);
				TerminalPaket.GPSData.Altitude = double.Parse(text) * sign;

				TerminalPaket.GPSData.VisibleSatellites = byte.Parse(ConvertBCDtoStr(data[33]));
				TerminalPaket.GPSData.TrackedSatellites = byte.Parse(ConvertBCDtoStr(data[34]));
				// The low five bits of byte 35 hold the terminal state, next to the three
				// GPS-state bits.
				TerminalPaket.TerminalInfo.State = (byte)(data[35] & 31);

				// GSM
				if (data[36] == 99) TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
				else
				{
					TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
					// Scales 0–31 to a percentage: 31 gives 100 and 15 gives about 48.39. The
					// value 99 is handled above as unknown.
					TerminalPaket.GSMData._GSMStrength = data[36] * 100d / 31d;
				}

				// цифровые входы
				string bits = Convert.ToString(data[38], 2).PadLeft(8, '0');
				// After padding, bits[7] is the least significant bit, so byte 38 with value 5
				// ("00000101") turns inputs 1 and 3 on.
				for (int bit = 7, number = 1; bit >= 0; bit--, number++)
					TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(number, bits[bit] == '1'));
				bits = Convert.ToString(data[37], 2).PadLeft(8, '0');
				// Only the two lowest bits of byte 37 are used, as inputs 9 and 10.
				TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(9, bits[7] == '1'));
				TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(10, bits[6] == '1'));

				// аналоговые входы
				for (int number = 1; number <= 4; number++)
				{
					// Offsets 39, 41, 43 and 45 give byte pairs 39–40 through 45–46, each read as
					// "NN.NN".
					int offset = 37 + number * 2;
					text = (ConvertBCDtoStr(data[offset]) + ConvertBCDtoStr(data[offset + 1])).Insert(2, separator);
					TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(number, double.Parse(text)));
				}

				// выходы
				bits = Convert.ToString(data[48], 2).PadLeft(8, '0');
				// Outputs use the same bit order as inputs, from byte 48 for outputs 1–8 and byte
				// 47 for outputs 9 and 10.
				for (int bit = 7, number = 1; bit >= 0; bit--, number++)
					TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(number, bits[bit] == '1'));
				bits = Convert.ToString(data[47], 2).PadLeft(8, '0');
				TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(9, bits[7] == '1'));
				TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(10, bits[6] == '1'));

				// питание
				text = (ConvertBCDtoStr(data[49]) + ConvertBCDtoStr(data[50])).Insert(2, separator);
				// Bytes 49–50 give internal power and bytes 51–52 external power, each as "NN.NN".
				TerminalPaket.TerminalInfo.IntPower = double.Parse(text);
				text = (ConvertBCDtoStr(data[51]) + ConvertBCDtoStr(data[52])).Insert(2, separator);
				TerminalPaket.TerminalInfo.ExtPower = double.Parse(text);
			}
			catch (Exception ex)
			{
				// Catches short arrays and failed parses alike, leaving fields after the failing
				// one unset.
				result = false;
				goErrorEvent(ex);
			}
			return result;
		}

		/// <summary>
		/// Разбор пакета протокола Fort версии 2.x (с расширенными данными)
		/// </summary>
		private bool Razbor_Fort_v2(byte[] data, out Terminal_Paket TerminalPaket)
		{
			// Bytes 0–52 are decoded exactly as in Razbor_Fort_v1, with the same early return,
			// time fallback and result rules.
			bool result = true;
			TerminalPaket = new Terminal_Paket();
			TerminalPaket.GPSData = new GPS_Data();
			TerminalPaket.GSMData = new GSM_Data();
			TerminalPaket.IOData = new IO_Data();
			TerminalPaket.ProtocolType = Protocol_Type.Fort_2x;
			try
			{
				string separator = CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator;

				if (data[0] == 29) TerminalPaket.PakType = PaketType.PT_current;
				if (data[0] == 45) TerminalPaket.PakType = PaketType.PT_BlackBox;

				string text = "";
				for (int index = 1; index < 9; index++)
					text += ConvertBCDtoStr(data[index]);
				TerminalPaket.TerminalInfo.IMEI = text.Substring(1);

				if (data[9] == 255) return false;
				TerminalPaket.TerminalInfo.ActionNumber = byte.Parse(ConvertBCDtoStr(data[9]));

				// широта
				int sign = data[10] == 1 ? -1 : 1;
				double latitude = double.Parse(ConvertBCDtoStr(data[11]));
				text = ConvertBCDtoStr(data[12]) + separator + ConvertBCDtoStr(data[13]) + ConvertBCDtoStr(data[14]);
				latitude += double.Parse(text) / 60d;
				TerminalPaket.GPSData.Latitude = latitude * sign;

				// долгота
				sign = ((data[15] & 240) >> 4) == 1 ? -1 : 1;
				text = ConvertBCDtoStr((byte)(data[15] & 15)) + ConvertBCDtoStr(data[16]);
				double longitude = double.Parse(text);
				text = ConvertBCDtoStr(data[17]) + separator + ConvertBCDtoStr(data[18]) + ConvertBCDtoStr(data[19]);
				longitude += double.Parse(text) / 60d;
				TerminalPaket.GPSData.Longitude = longitude * sign;

				// время
				text = ConvertBCDtoStr(data[20]) + "." + ConvertBCDtoStr(data[21]) + "." + ConvertBCDtoStr(data[22]) + " "
					+ ConvertBCDtoStr(data[23]) + ":" + ConvertBCDtoStr(data[24]) + ":" + ConvertBCDtoStr(data[25]);
				try
				{
					int gpsState = (data[35] & 224) >> 5;
					if (gpsState == 0) TerminalPaket.GPSData.State = GPSstate.GPS_init;
					if (gpsState == 1) TerminalPaket.GPSData.State = GPSstate.GPS_valid;
					if (gpsState == 2) TerminalPaket.GPSData.State = GPSstate.GPS_invalid;
					if (gpsState == 3) TerminalPaket.GPSData.State = GPSstate.GPS_off;
					if (TerminalPaket.GPSData.State == GPSstate.GPS_valid)
					{
						TerminalPaket.GPSData.gps_time = true;
						TerminalPaket.TimeSource = Time_Source.TS_GPS;
					}
					else TerminalPaket.TimeSource = Time_Source.TS_Terminal;
					// On a parse failure the catch below sets server UTC time and result false,
					// and decoding goes on.
					TerminalPaket.Time = DateTime.Parse(text);
				}
				catch
				{
					TerminalPaket.Time = DateTime.Now.ToUniversalTime();
					TerminalPaket.GPSData.gps_time = false;
					TerminalPaket.TimeSource = Time_Source.TS_server;
					result = false;
				}

				// скорость и направление
				text = (ConvertBCDtoStr(data[26]) + ConvertBCDtoStr(data[27])).Insert(3, separator);
				TerminalPaket.GPSData.Speed = double.Parse(text);
				text = (ConvertBCDtoStr(data[28]) + ConvertBCDtoStr(data[29])).Insert(3, separator);
				TerminalPaket.GPSData.Direction = double.Parse(text);

				// высота
				sign = ((data[30] & 240) >> 4) == 1 ? -1 : 1;
				text = ConvertBCDtoStr((byte)(data[30] & 15)) + ConvertBCDtoStr(data[31]) + ConvertBCDtoStr(data[32]);
				TerminalPaket.GPSData.Altitude = double.Parse(text) * sign;

				TerminalPaket.GPSData.VisibleSatellites = byte.Parse(ConvertBCDtoStr(data[33]));
				TerminalPaket.GPSData.TrackedSatellites = byte.Parse(ConvertBCDtoStr(data[34]));
				TerminalPaket.TerminalInfo.State = (byte)(data[35] & 31);

				// GSM
				if (data[36] == 99) TerminalPaket.GSMData.State = GSMstate.GSM_unknown;
				else
				{
					TerminalPaket.GSMData.State = GSMstate.GSM_GPRS;
					TerminalPaket.GSMData._GSMStrength = data[36] * 100d / 31d;
				}

				// цифровые входы
				string bits = Convert.ToString(data[38], 2).PadLeft(8, '0');
				for (int bit = 7, number = 1; bit >= 0; bit--, number++)
					TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(number, bits[bit] == '1'));
				bits = Convert.ToString(data[37], 2).PadLeft(8, '0');
				TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(9, bits[7] == '1'));
				TerminalPaket.IOData.Inputs.Add(new DigitUnitsData(10, bits[6] == '1'));

				// аналоговые входы
				for (int number = 1; number <= 4; number++)
				{
					int offset = 37 + number * 2;
					text = (ConvertBCDtoStr(data[offset]) + ConvertBCDtoStr(data[offset + 1])).Insert(2, separator);
					TerminalPaket.IOData.AnalogInputs.Add(new AnalogUnitsData(number, double.Parse(text)));
				}

				// выходы
				bits = Convert.ToString(data[48], 2).PadLeft(8, '0');
				for (int bit = 7, number = 1; bit >= 0; bit--, number++)
					TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(number, bits[bit] == '1'));
				bits = Convert.ToString(data[47], 2).PadLeft(8, '0');
				TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(9, bits[7] == '1'));
				TerminalPaket.IOData.Outputs.Add(new DigitUnitsData(10, bits[6] == '1'));

				// питание
				text = (ConvertBCDtoStr(data[49]) + ConvertBCDtoStr(data[50])).Insert(2, separator);
				TerminalPaket.TerminalInfo.IntPower = double.Parse(text);
				text = (ConvertBCDtoStr(data[51]) + ConvertBCDtoStr(data[52])).Insert(2, separator);
				TerminalPaket.TerminalInfo.ExtPower = double.Parse(text);

				// расширенные данные (блоки 0x1E)
				if (data[55] == 30)
				{
					// Byte 55 equal to 30 marks the first extended block. Its length is in byte 56
					// and its content starts at 57.
					TerminalPaket.ExtendedData = new Extended_Data();
					// Caps the following blocks at four, so at most five blocks are read in total.
					int remaining = 4;
					int length = data[56];
					int position = 57 + length;
					// An overrun only sets result to false; Razbor_1E is still called for the
					// first block.
					if (length + 57 > data.Length) result = false;
					Extends extends = Razbor_1E(data, 57, length, ref TerminalPaket);
					if (extends != null) TerminalPaket.ExtendedData.Add(extends);
					// Each following block starts with 30, then a length byte, then its content.
					// For example, a first length of 5 puts the next marker at 62, its length at
					// 63 and its content from 64.
					while (position + 1 < data.Length && remaining > 0 && data[position] == 30)
					{
						length = data[position + 1];
						extends = Razbor_1E(data, position + 2, length, ref TerminalPaket);
						if (extends != null) TerminalPaket.ExtendedData.Add(extends);
						// Skips the marker byte, the length byte and the content to reach the next
						// marker.
						position = position + 2 + length;
						remaining--;
					}
				}
				// When no block was added, ExtendedData is set back to null, so callers see null
				// rather than an empty list.
				if (TerminalPaket.ExtendedData != null && TerminalPaket.ExtendedData.list.Count == 0)
					TerminalPaket.ExtendedData = null;
			}
			catch (Exception ex)
			{
				result = false;
				goErrorEvent(ex);
			}
			return result;
		}
	}
}
