/*
 * Static helpers read unsigned and signed integers and floats from byte arrays, and pull nibbles
 * or bit ranges out of single bytes. The integer readers build each value by shifting every byte
 * into place and adding them, in little- or big-endian order. They do no bounds checks of their
 * own, so start plus the value's width must fit inside data.
 */
using System;

namespace VALMEBEX.Digy
{
    public class ByteConverter
    {
        // использует 4 старших бита
        public static byte getLeftHalfByte(byte b)
        {
            // 240 is 0xF0, so 0xA7 gives 0x0A.
            return (byte)(((b & 240) >> 4));
        }

        // использует 4 младших бита
        public static byte getRightHalfByte(byte b)
        {
            return (byte)((b & 15));
        }

        // часть для формата данных - Little Endian
        public static UInt16 getUshortFromLI(byte[] data, int start)
        {
            return (UInt16)((UInt16)data[start] + (UInt16)((UInt16)data[start + 1] << 8));
        }

        public static float getFloatFromLI(byte[] data, int start)
        {
            // BitConverter uses the host's byte order, so this is little-endian only on
            // little-endian machines.
            return BitConverter.ToSingle(data, start);
        }

        public static short getShortFromLI(byte[] data, int start)
        {
            // The shift works in int and the final cast wraps, so bytes FF FF give -1.
            return (Int16)((Int16)data[start] + ((Int16)data[start + 1] << 8));
        }

        // часть для формата данных - Big Endian
        public static UInt16 getUshortFromBI(byte[] data, int start)
        {
            return (UInt16)((UInt16)(data[start] << 8) + (UInt16)data[start + 1]);
        }

        public static UInt32 getUintFromLI(byte[] data, int start)
        {
            return (UInt32)((UInt32)data[start] + ((UInt32)data[start + 1] << 8) + ((UInt32)data[start + 2] << 16) + ((UInt32)data[start + 3] << 24));
        }

        public static UInt32 getUintFromBI(byte[] data, int start)
        {
            return (UInt32)(((UInt32)data[start] << 24) + ((UInt32)data[start + 1] << 16) + ((UInt32)data[start + 2] << 8) + (UInt32)data[start + 3]);
        }

        public static Int32 getIntFromLI(byte[] data, int start)
        {
            // The top byte shifted by 24 can set the sign bit: bytes 00 00 00 80 give
            // int.MinValue.
            return (Int32)((Int32)data[start] + ((Int32)data[start + 1] << 8) + ((Int32)data[start + 2] << 16) + ((Int32)data[start + 3] << 24));
        }

        public static Int32 getIntFromBI(byte[] data, int start)
        {
            return (Int32)(((Int32)data[start] << 24) + ((Int32)data[start + 1] << 16) + ((Int32)data[start + 2] << 8) + (Int32)data[start + 3]);
        }

        public static UInt64 getUlongFromBI(byte[] data, int start)
        {
            return (UInt64)(((UInt64)data[start] << 56) + ((UInt64)data[start + 1] << 48) + ((UInt64)data[start + 2] << 40) + ((UInt64)data[start + 3] << 32) + ((UInt64)data[start + 4] << 24) + ((UInt64)data[start + 5] << 16) + ((UInt64)data[start + 6] << 8) + (UInt64)data[start + 7]);
        }

        // получение значения байта по номеру бита
        public static byte getBit(byte b, int number)
        {
            // An out-of-range bit number returns 0, the same as a clear bit.
            if ((number > 7) || (number < 0))
                return 0;
            else
                return (byte)((b >> number) & 1);
        }

        public static byte getPartByte(byte b,int start, int end)
        {
            if ((start > 7) || (start < 0))
                return 0;

            if ((end > 7) || (end < 0))
                return 0;
            // start must be the higher bit and end the lower; equal values also return 0.
            if (!(end < start))
                return 0;
            
            // Shift down by end, then keep start-end+1 bits: b=10110100, start=5, end=2 gives
            // 101101 & 1111 = 1101, which is 13.
            return (byte)((b >> end) & ((1 << ((start - end) + 1)) - 1));
        }
    }
}
