/*
 * Tests the helper library. It covers AltString labels and reverse lookup for enums; building,
 * copying, duplicating and comparing byte arrays; parsing and formatting hex text; reading and
 * changing bit fields with masks given as a byte, as an int written in binary digits or as a
 * string; appending bytes to a file and reading them back; and the shared Singleton instance for
 * each type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Utilities;
using Xunit;

namespace Tests
{
    public class UtilitiesTests
    {
        enum Colour
        {
            /// <summary>
            /// Red has a label, while Green has none and falls back to its member name.
            /// </summary>
            [AltString("Deep Red")]
            Red,
            Green
        }

        [Fact]
        public void AltStringLabelsAndReverseLookup()
        {
            Assert.Equal("Deep Red", AltString.GetAltString(Colour.Red));
            Assert.Equal("Green", AltString.GetAltString(Colour.Green));
            // The boolean selects case-blind matching: "deep red" matches only with true, and the
            // same lookup with false throws ArgumentOutOfRangeException.
            Assert.Equal(Colour.Red, AltString.GetAltStringEnum(typeof(Colour), "deep red", true));
            Assert.Equal(Colour.Green, AltString.GetAltStringEnum(typeof(Colour), "Green", false));
        }

        [Fact]
        public void AltStringReverseLookupErrors()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => AltString.GetAltStringEnum(typeof(Colour), "deep red", false));
            // A type that is not an enum is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => AltString.GetAltStringEnum(typeof(string), "Green", true));
        }

        [Fact]
        public void ArrayFuncsBuildCopyAndCompare()
        {
            byte[] a = new byte[6];
            a.FillArrayWithByte(7);
            // The value 1 goes into indices 2 and 3 and the other bytes stay 7.
            a.FillArrayWithByte(2, 2, 1);
            Assert.Equal(new byte[] { 7, 7, 1, 1, 7, 7 }, a);

            byte[] dest = new byte[6];
            ArrayFuncs.BuildByteArray(1, 2, 3).CopyArrayBytes(dest);
            // dest starts as 1,2,3,0,0,0. This call writes a's first two bytes, 7 and 7, into
            // indices 4 and 5, and the next writes a[0] into index 3.
            a.CopyArrayBytes(dest, 4, 2);
            a.CopyArrayBytes(0, dest, 3, 1);
            Assert.Equal(new byte[] { 1, 2, 3, 7, 7, 7 }, dest);

            // Three bytes are copied from index 1 of 7,7,1,1,7,7, giving 7,1,1.
            byte[] dup = a.DuplicateArrayBytes(1, 3);
            Assert.Equal(new byte[] { 7, 1, 1 }, dup);
            Assert.NotSame(a, a.DuplicateArrayBytes());

            Assert.Equal(new byte[] { 1, 2, 3 }, ArrayFuncs.ConcatByteArrays(new byte[] { 1 }, new byte[0], new byte[] { 2, 3 }));

            Assert.True(a.ArrayBytesAreEqual(new byte[] { 7, 7, 1 }));          // a prefix of a longer src is equal
            Assert.False(new byte[] { 7 }.ArrayBytesAreEqual(new byte[] { 7, 7 }));  // past the end is not
            // a from index 2 is compared with the second array from index 1 over two bytes, so 1,1
            // is compared with 1,1.
            Assert.True(a.ArrayBytesAreEqual(2, new byte[] { 0, 1, 1 }, 1, 2));
            // dest begins 1,2,3 and a begins 7,7,1, so the first three bytes differ.
            Assert.False(a.ArrayBytesAreEqual(dest, 0, 3));
        }

        [Fact]
        public void StringAsBytesParsesHexText()
        {
            // The 0x and 0X prefixes, commas, spaces and either letter case are all accepted.
            Assert.Equal(new byte[] { 0x1A, 0xFF, 0x02 }, ArrayFuncs.StringAsBytes("0x1A, 0Xff 02"));
            // A pair that is not hex leaves 0, and a trailing odd digit is ignored.
            Assert.Equal(new byte[] { 0x01, 0x00, 0x03 }, ArrayFuncs.StringAsBytes("01 ZZ 03 4"));
        }

        [Fact]
        public void HexText()
        {
            // Two digits with spacing pads each byte to "01" and "AB"; zero digits without spacing
            // turns 0x01 into "1", joined to "AB".
            Assert.Equal("01 AB", BaseConversions.ToHexString(new byte[] { 0x01, 0xAB }, 2, true));
            Assert.Equal("1AB", BaseConversions.ToHexString(new byte[] { 0x01, 0xAB }, 0, false));
            Assert.Equal("00FF", BaseConversions.ToHexString(255, 4));
            // The digit count is only a minimum, so 0x12345 keeps all five digits.
            Assert.Equal("12345", BaseConversions.ToHexString(0x12345, 2));
            Assert.Equal("00A", BaseConversions.FixMinDigits("A", 3));
            Assert.Equal("ABCD", BaseConversions.FixMinDigits("ABCD", 3));
            Assert.Equal("000", BaseConversions.GetRequiredZeroes(3));
        }

        [Fact]
        public void BitFieldsWithEachMaskForm()
        {
            // Mask 0x30 selects bits 5 and 4. 0xB4 is 1011 0100, whose bits 5 and 4 are both 1, so
            // the value is 3. The int 110000 and the string "00110000" write the same mask in
            // binary digits.
            Assert.Equal(3, BitFieldUtils.GetValueInByte(0xB4, (byte)0x30));
            Assert.Equal(3, BitFieldUtils.GetValueInByte(0xB4, 110000));
            Assert.Equal(3, BitFieldUtils.GetValueInByte(0xB4, "00110000"));
            Assert.Equal(0, BitFieldUtils.GetValueInByte(0xB4, (byte)0));

            // Setting mask 110000 to 2, binary 10, turns bit 5 on and bit 4 off, so 0xFF becomes
            // 0xEF.
            Assert.Equal(0xEF, BitFieldUtils.SetValueInByte(0xFF, "110000", 2));
            // 5 is binary 101, and only its low two bits, 01, fit the mask, which gives bit 4,
            // 0x10.
            Assert.Equal(0x10, BitFieldUtils.SetValueInByte(0x00, 110000, 5));   // value bits past the mask are dropped
            Assert.Equal(0x81, BitFieldUtils.SetBitsInByte(0x01, "10000000"));
            Assert.Equal(0x01, BitFieldUtils.ClearBitsInByte(0x81, 10000000));
            Assert.Equal(0x80, BitFieldUtils.ClearBitsInByte(0x81, (byte)0x01));

            // BitsInByteAreSet needs every mask bit: 0x83 has bits 0 and 1, while 0x82 lacks bit
            // 0. AnyBitsInByteAreSet accepts 0x82's bit 1, and an empty mask has no bit to find.
            Assert.True(BitFieldUtils.BitsInByteAreSet(0x83, "11"));
            Assert.False(BitFieldUtils.BitsInByteAreSet(0x82, 11));
            Assert.True(BitFieldUtils.AnyBitsInByteAreSet(0x82, 11));
            Assert.False(BitFieldUtils.AnyBitsInByteAreSet(0x82, (byte)0));
            // Bit 0 of 0x82 is clear, but bit 7 is not.
            Assert.True(BitFieldUtils.BitsInByteAreClear(0x82, "1"));
            Assert.False(BitFieldUtils.BitsInByteAreClear(0x82, (byte)0x80));
        }

        [Fact]
        public void BitMaskRejectsNonBinaryDigits()
        {
            // Assert.Throws matches the exact type, so these masks must throw System.Exception
            // itself: a digit 2 in string form and a negative int.
            Assert.Throws<Exception>(() => BitFieldUtils.GetValueInByte(0xFF, "00120000"));
            Assert.Throws<Exception>(() => BitFieldUtils.SetBitsInByte(0xFF, -1));
            // Only the last eight digits count.
            Assert.Equal(0x01, BitFieldUtils.GetValueInByte(0xFF, "100000001"));
        }

        [Fact]
        public void FilesAppendAndReadBack()
        {
            // GetTempFileName creates the file, so it is deleted to make the first append create
            // it anew.
            string path = Path.GetTempFileName();
            File.Delete(path);
            FileAccessUtils.AppendByteArrayToFile(path, new byte[] { 1, 2 });
            FileAccessUtils.AppendByteArrayToFile(path, new byte[] { 3 });
            Assert.Equal(new byte[] { 1, 2, 3 }, FileAccessUtils.GetFileAsByteArray(path));
            File.Delete(path);
            // A missing file reads as an empty array.
            Assert.Empty(FileAccessUtils.GetFileAsByteArray(path));
        }

        [Fact]
        public void SingletonSharesOneInstance()
        {
            // Singleton<T>.Instance is one object for each T for the whole process, so the list
            // keeps the 5 between accesses; for int the instance is the default, 0.
            Singleton<List<int>>.Instance.Add(5);
            Assert.Same(Singleton<List<int>>.Instance, Singleton<List<int>>.Instance);
            Assert.Equal(new[] { 5 }, Singleton<List<int>>.Instance);
            Assert.Equal(0, Singleton<int>.Instance);
        }
    }
}
