using System;
using System.Linq;
using System.Text;

namespace QuadaLor.Core
{
    /// <summary>
    /// Converts between host byte order and big-endian for recorded data.
    /// </summary>
    public static class ByteOrderManager
    {
        /// <summary>
        /// Swaps the specified val.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static UInt16 Swap(UInt16 val)
        {
            // For example, 0x1234 becomes 0x3412. The cast drops the bits shifted above 16.
            return (UInt16)((val << 8) | (val >> 8));
        }

        /// <summary>
        /// Swaps the specified val.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static UInt32 Swap(UInt32 val)
        {
            // For example, 0x11223344 becomes 0x44332211.
            return ((val & 0x000000FFU) << 24 | (val & 0x0000FF00U) << 8 |
                    (val & 0x00FF0000U) >> 8 | (val & 0xFF000000U) >> 24);
        }

        /// <summary>
        /// Toes the big endian.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static byte[] ToBigEndian(ulong val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            // The result is big-endian on any host.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Toes the big endian.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static byte[] ToBigEndian(uint val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Toes the big endian.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static byte[] ToBigEndian(int val)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Toes the big endian.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <param name="sourceIsLittleEndian">If true, then swap the source to have bytes in gig-endian' mode'.</param>
        /// <returns></returns>
        public static byte[] ToBigEndian(int val, bool sourceIsLittleEndian)
        {
            byte[] bytes = BitConverter.GetBytes(val);
            // Bytes are reversed only when host order equals sourceIsLittleEndian. On a
            // little-endian host, passing false returns the bytes unreversed.
            if (BitConverter.IsLittleEndian == sourceIsLittleEndian)
                Array.Reverse(bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Creates an Byte array from the given array.
        /// Note this features some sketchy suff, in that it assumes several things:
        /// 1. The computer we're working on in in Little Endian
        /// 2. We are doing some reversing, and don't blink an eye at it
        /// </summary>
        /// <param name="values">The values.</param>
    public static byte[] ToByteArrayFromBigEndian(params System.UInt32[] values)
        {
            // This reverses the caller's array in place. Combined with the full byte reversal
            // below on a little-endian host, each value comes out big-endian in its original
            // element order.
            Array.Reverse(values, 0, values.Length);
            byte[] temp;
            temp = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, temp, 0, temp.Length);

            if (BitConverter.IsLittleEndian)
                Array.Reverse(temp, 0, temp.Length);

            return temp;
        }

        #region Managed mode related manipulations

        /// <summary>
        /// Convert the bytes of data from the datStart to datEnd to a string
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        public static string ToString(byte[] data, int index, int length)
        {
            return Encoding.UTF8.GetString(data, index, length);
        }

        public static uint ToUint32(byte[] data, int index)
        {
            // This reverses the four bytes inside the caller's buffer. A second call on the same
            // bytes reads a different value.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data, index, 4);
            return BitConverter.ToUInt32(data, index);
        }
        public static ushort ToUshort(byte[] data, int index)
        {
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data, index, 2);
            return BitConverter.ToUInt16(data, index);
        }
        public static byte[] ToLitteEndianUshort(ushort val)
        {
            byte[] data = BitConverter.GetBytes(val);
            // The result holds the low byte first on any host.
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(data, 0, 2);
            return data;
        }
        public static short ToShort(byte[] data, int index, bool incomingIsLittleEndian)
        {
            // Like ToUint32, this swaps bytes in place inside data.
            if (BitConverter.IsLittleEndian != incomingIsLittleEndian)
                Array.Reverse(data, index, 2);
            return BitConverter.ToInt16(data, index);
        }
        public static int ToInt(byte[] data, int index, bool incomingIsLittleEndian)
        {
            if (BitConverter.IsLittleEndian != incomingIsLittleEndian)
                Array.Reverse(data, index, 4);
            return BitConverter.ToInt32(data, index);
        }
        public static void ToLittleEndianShortArray(Byte[] data, int srcIndex, int sourceLength, short[] dest, int destIndex)
        {
            //Must reverse as we assume big-endian!
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data, srcIndex, sourceLength);
            Buffer.BlockCopy(data, srcIndex, dest, destIndex * 2, sourceLength); //Fast!
            Array.Reverse(dest, destIndex, sourceLength / 2);
        }
        public static void ToLittleEndianIntArray(Byte[] data, int srcIndex, int sourceLength, int[] dest, int destIndex)
        {
            //Must reverse as we assume big-endian!
            if (BitConverter.IsLittleEndian)
                Array.Reverse(data, srcIndex, sourceLength);
            Buffer.BlockCopy(data, srcIndex, dest, destIndex * 4, sourceLength); //Fast!
            Array.Reverse(dest, destIndex, sourceLength / 4);
        }

        /// <summary>
        /// Create an UInt32 array that is little endian
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="index">The index.</param>
        /// <param name="count">The count.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception">Requested length out of index for byte array copy!</exception>
        public static uint[] ToLittleEndianUInt32Array(byte[] data, int index, int count = 0)
        {
            // A count of 0 returns null, and -1 takes every whole 4-byte word after index. A
            // larger count throws.
            if (count == 0)
            {
                return null;
            }
            else
            {
                int c;
                if (count == -1)
                    c = (data.Length - index) / 4;
                else
                    c = count;

                if (c > (data.Length - index) / 4)
                    throw new Exception("Requested length out of index for byte array copy!");
                uint[] toReturn;
                toReturn = new uint[c];
                Buffer.BlockCopy(data, index, toReturn, 0, toReturn.Length * 4);
                if (BitConverter.IsLittleEndian)
                {
                    for (int a = 0; a < toReturn.Length; a++)
                    {
                        toReturn[a] = Swap(toReturn[a]);
                    }
                }

                return toReturn;
            }
        }
        #endregion
    }
}
