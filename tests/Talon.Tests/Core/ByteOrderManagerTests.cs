/*
 * Checks the big-endian conversions that the receiver packet code relies on. Single words go to
 * bytes and back, arrays of words are read from a byte offset, an array of words becomes bytes,
 * and a ushort is put into little-endian order.
 */
using QuadaLor.Core;
using Xunit;

namespace Talon.Tests.Core
{
    /// <summary>
    /// Receiver packets carry their words big-endian; these are the conversions the packet code uses.
    /// </summary>
    public class ByteOrderManagerTests
    {
        [Fact]
        public void ToBigEndian_PutsTheMostSignificantByteFirst()
        {
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0x44 }, ByteOrderManager.ToBigEndian(0x11223344u));
        }

        [Fact]
        public void ToLittleEndianUInt32Array_ReadsBigEndianWordsFromIndex()
        {
            byte[] packet = { 0xFF, 0x00, 0x00, 0x01, 0x02, 0x12, 0x34, 0x56, 0x78 };

            // Count -1 reads every whole word after index 1. Bytes 1 to 4 give 0x00000102 and
            // bytes 5 to 8 give 0x12345678.
            Assert.Equal(new uint[] { 0x102u, 0x12345678u }, ByteOrderManager.ToLittleEndianUInt32Array(packet, 1, -1));
        }

        [Fact]
        public void ToLittleEndianUInt32Array_RejectsACountBeyondTheData()
        {
            // Eight bytes hold only two words, so asking for three must throw.
            Assert.ThrowsAny<System.Exception>(() => ByteOrderManager.ToLittleEndianUInt32Array(new byte[8], 0, 3));
        }

        [Fact]
        public void ToByteArrayFromBigEndian_WritesEachWordBigEndianInItsOrder()
        {
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 },
                ByteOrderManager.ToByteArrayFromBigEndian(new uint[] { 0x01020304u, 0x05060708u }));
        }

        [Fact]
        public void ToUint32_ReadsABigEndianWordAtIndex()
        {
            Assert.Equal(0x0A0B0C0Du, ByteOrderManager.ToUint32(new byte[] { 0xEE, 0x0A, 0x0B, 0x0C, 0x0D }, 1));
        }

        [Fact]
        public void ToLitteEndianUshort_PutsTheLeastSignificantByteFirst()
        {
            Assert.Equal(new byte[] { 0x34, 0x12 }, ByteOrderManager.ToLitteEndianUshort(0x1234));
        }
    }
}
