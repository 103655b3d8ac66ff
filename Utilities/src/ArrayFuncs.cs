/*
 * Byte-array helpers for filling, copying, duplicating, concatenating, comparing and parsing
 * arrays from hex text. Most of them are extension methods. Shorter overloads forward to the
 * fullest overload with a start index of zero or the whole array length, so each group's bounds
 * behaviour lives in its last overload. Only the equality check validates ranges; the others let
 * the runtime throw IndexOutOfRangeException once an index passes the end of either array.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public static class ArrayFuncs
    {
        public static void FillArrayWithByte(this byte[] arrayToFill, byte fillByte)
        {
            FillArrayWithByte(arrayToFill, 0, arrayToFill.Length, fillByte);
        }

        public static void FillArrayWithByte(this byte[] arrayToFill, int length, byte fillByte)
        {
            FillArrayWithByte(arrayToFill, 0, length, fillByte);
        }

        /// <summary>
        /// There is no range check, so a startIdx plus length past the end throws partway through,
        /// after the earlier bytes are already written. A zero or negative length writes nothing.
        /// </summary>
        public static void FillArrayWithByte(this byte[] arrayToFill, int startIdx, int length, byte fillByte)
        {
            for (int i = 0; i < length; i++)
            {
                arrayToFill[i + startIdx] = fillByte;
            }
        }

        public static void CopyArrayBytes(this byte[] src, byte[] dest)
        {
            // Copies src.Length bytes, so dest must be at least as long as src.
            for (int i = 0; i < src.Length; i++)
            {
                dest[i] = src[i];
            }
        }

        /// <summary>
        /// The same startIdx is used on both arrays, so the block lands at the offset it was read
        /// from.
        /// </summary>
        public static void CopyArrayBytes(this byte[] src, byte[] dest, int startIdx, int length)
        {
            for (int i = 0; i < length; i++)
            {
                dest[i + startIdx] = src[i + startIdx];
            }
        }

        public static void CopyArrayBytes(this byte[] src, int srcStartIdx, byte[] dest, int destStartIdx, int length)
        {
            for (int i = 0; i < length; i++)
            {
                dest[i + destStartIdx] = src[i + srcStartIdx];
            }
        }

        public static byte[] DuplicateArrayBytes(this byte[] src)
        {
            return (DuplicateArrayBytes(src, 0, src.Length));
        }

        public static byte[] DuplicateArrayBytes(this byte[] src, int length)
        {
            return (DuplicateArrayBytes(src, 0, length));
        }

        /// <summary>
        /// A length of zero gives an empty array, while a negative length makes the allocation
        /// throw OverflowException.
        /// </summary>
        public static byte[] DuplicateArrayBytes(this byte[] src, int srcStartIdx, int length)
        {
            byte[] newArray = new byte[length];

            for (int i = 0; i < length; i++)
            {
                newArray[i] = src[i + srcStartIdx];
            }

            return newArray;
        }

        /// <summary>
        /// With separate byte arguments the compiler builds a new array, but an existing byte[]
        /// passed in is returned as the same instance, not a copy.
        /// </summary>
        public static byte[] BuildByteArray(params byte[] bytesList)
        {
            return (bytesList);
        }

        public static byte[] ConcatByteArrays(params byte[][] arraysList)
        {
            // The first pass sizes the result so the second pass can fill it in order without
            // resizing; a null inner array throws NullReferenceException.
            int byteCount = 0;
            foreach (byte[] array in arraysList)
            {
                byteCount += array.Length;
            }

            byte[] concatByteArray = new byte[byteCount];

            int i = 0;
            foreach (byte[] array in arraysList)
            {
                foreach (byte b in array)
                {
                    concatByteArray[i++] = b;
                }
            }

            return (concatByteArray);
        }

        public static bool ArrayBytesAreEqual(this byte[] src, byte[] dest)
        {
            // Only dest.Length bytes are compared, so a longer src with a matching prefix counts
            // as equal: {1,2,3} against {1,2} compares two bytes and returns true.
            return (ArrayBytesAreEqual(src, dest, 0, dest.Length));
        }

        public static bool ArrayBytesAreEqual(this byte[] src, byte[] dest, int startIdx, int length)
        {
            return (ArrayBytesAreEqual(src, startIdx, dest, startIdx, length));
        }

        public static bool ArrayBytesAreEqual(this byte[] src, int srcStartIdx, byte[] dest, int destStartIdx, int length)
        {
            bool isEqual = true;

            // A range that runs past either array is reported as unequal instead of throwing.
            if ((src.Length - srcStartIdx) >= length && (dest.Length - destStartIdx) >= length)
            {
                for (int i = 0; i < length; i++)
                {
                    if (dest[i + destStartIdx] != src[i + srcStartIdx])
                    {
                        isEqual = false;
                        break;
                    }
                }
            }
            else
            {
                isEqual = false;
            }

            return (isEqual);
        }

        public static byte[] StringAsBytes(string bytesStr)
        {
            // Prefixes, commas and spaces are stripped, so "0x1A, 0x2B" becomes "1A2B" and yields
            // two bytes.
            string str = bytesStr.Replace("0x", "");
            str = str.Replace("0X", "");
            str = str.Replace(",", "");
            str = str.Replace(" ", "");
            // Integer division drops an odd trailing character: "ABC" gives the single byte 0xAB.
            byte[] bytes = new byte[str.Length / 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                // The pair is removed before conversion, so an invalid pair such as "ZZ" is
                // consumed and skipped by the empty catch. That element stays 0 and parsing goes
                // on with the next pair.
                try
                {
                    string byteVal = str.Substring(0, 2);
                    str = str.Remove(0, 2);
                    bytes[i] = Convert.ToByte(byteVal, 16);
                }
                catch { }
            }
            return (bytes);
        }
    }
}
