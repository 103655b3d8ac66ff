/*
 * Reads, writes and tests bit fields inside one byte. A field's mask can be a byte, an int whose
 * decimal digits spell a binary pattern, or a string of '0' and '1' characters. The int and string
 * overloads turn their mask into a byte through ByteMaskFromInt or ByteMaskFromStr and call the
 * byte overload. Get and Set line a field up by shifting until the mask's lowest set bit reaches
 * bit 0, so a field's value is counted from that bit.
 */
using System;

namespace Utilities
{
    public sealed class BitFieldUtils
    {
        #region Construct Bit Mask(s)

        static byte ByteMaskFromStr(string mask)
        {
            // Pad the mask to a whole byte
            string paddedMask = "00000000" + mask;
            // Keeping the last eight characters turns "101" into "00000101", while a string longer
            // than eight silently loses its leading characters, and those are never checked for
            // valid digits.
            paddedMask = paddedMask.Substring(paddedMask.Length - 8, 8);

            // Convert string to a byte
            // Look for non-binary digits
            int builder = 0;
            // Each character shifts the value left one bit and adds 1 for '1', so "00000101"
            // builds 5.
            for (int i = 0; i < paddedMask.Length; i++)
            {
                builder <<= 1;

                if (paddedMask[i] == '1')
                {
                    builder++;
                }
                else if (paddedMask[i] != '0')
                {
                    throw new Exception(String.Format("Bit Mask representation includes non-binary digit {0}", paddedMask[i]));
                }
            }

            return (byte)builder;
        }

        static byte ByteMaskFromInt(int mask)
        {
            // The int's decimal digits are read as binary digits: 1100 becomes mask 0x0C, not the
            // value 1100. A negative int brings a '-' into the string, which throws.
            return ByteMaskFromStr(mask.ToString());
        }
        #endregion

        #region Get Bit Field within Byte

        public static byte GetValueInByte(byte byteVal, byte positionMask)
        {
            // Mask the required bit field
            byte maskedByte = (byte)(byteVal & positionMask);

            // Shift the mask right to LSB of byte
            byte thisMask = positionMask;
            // The loop stops at the mask's lowest set bit, and the zero test ends it for an empty
            // mask, which returns 0. For byteVal 0xB4 and mask 0x30, the masked value 0x30 is
            // shifted right four places to give 3.
            while (thisMask != 0 && (thisMask & 1) == 0)
            {
                thisMask >>= 1;

                // Shift the masked byte right at the same time
                maskedByte >>= 1;
            }

            return (maskedByte);
        }

        public static byte GetValueInByte(byte byteVal, int positionMask)
        {
            return (GetValueInByte(byteVal, ByteMaskFromInt(positionMask)));
        }

        public static byte GetValueInByte(byte byteVal, string positionMask)
        {
            return (GetValueInByte(byteVal, ByteMaskFromStr(positionMask)));
        }
        #endregion

        #region Set Bit Field within Byte

        public static byte SetValueInByte(byte byteVal, byte positionMask, byte toThisValue)
        {
            // Shift the mask on LSB of byte left
            byte thisMask = positionMask;
            byte modThisValue = toThisValue;
            byte modByte = byteVal;
            // The value is shifted left once for each trailing zero in the mask, and the AND below
            // cuts off bits wider than the field. With byteVal 0xFF, mask 0x30 and value 2, the
            // result is 0xCF | 0x20 = 0xEF; a value of 5 becomes 0x50 & 0x30 = 0x10.
            while (thisMask != 0 && (thisMask & 1) == 0)
            {
                thisMask >>= 1;

                // Shift the value to the left at the same time
                modThisValue <<= 1;
            }

            // Mask modified value
            modThisValue &= positionMask;

            // Clear the supplied positions in the byte
            modByte &= ((byte)~(positionMask));

            // Set the new value
            return ((byte)(modByte | modThisValue));
        }

        public static byte SetValueInByte(byte byteVal, int positionMask, byte toThisValue)
        {
            return (SetValueInByte(byteVal, ByteMaskFromInt(positionMask), toThisValue));
        }

        public static byte SetValueInByte(byte byteVal, string positionMask, byte toThisValue)
        {
            return (SetValueInByte(byteVal, ByteMaskFromStr(positionMask), toThisValue));
        }

        public static byte SetBitsInByte(byte byteVal, byte mask)
        {
            return ((byte)(byteVal | mask));
        }

        public static byte SetBitsInByte(byte byteVal, int mask)
        {
            return (SetBitsInByte(byteVal, ByteMaskFromInt(mask)));
        }

        public static byte SetBitsInByte(byte byteVal, string mask)
        {
            return (SetBitsInByte(byteVal, ByteMaskFromStr(mask)));
        }

        public static byte ClearBitsInByte(byte byteVal, byte mask)
        {
            return ((byte)(byteVal & ~mask));
        }

        public static byte ClearBitsInByte(byte byteVal, int mask)
        {
            return (ClearBitsInByte(byteVal, ByteMaskFromInt(mask)));
        }

        public static byte ClearBitsInByte(byte byteVal, string mask)
        {
            return (ClearBitsInByte(byteVal, ByteMaskFromStr(mask)));
        }
        #endregion

        #region Compare Bits Within Byte

        public static bool BitsInByteAreSet(byte byteVal, byte mask)
        {
            // True only when every mask bit is set in byteVal; an empty mask is always true.
            return ((byte)(byteVal & mask) == mask);
        }

        public static bool BitsInByteAreSet(byte byteVal, int mask)
        {
            return (BitsInByteAreSet(byteVal, ByteMaskFromInt(mask)));
        }

        public static bool BitsInByteAreSet(byte byteVal, string mask)
        {
            return (BitsInByteAreSet(byteVal, ByteMaskFromStr(mask)));
        }

        public static bool AnyBitsInByteAreSet(byte byteVal, byte mask)
        {
            // An empty mask is always false here.
            return ((byte)(byteVal & mask) != 0);
        }

        public static bool AnyBitsInByteAreSet(byte byteVal, int mask)
        {
            return (AnyBitsInByteAreSet(byteVal, ByteMaskFromInt(mask)));
        }

        public static bool AnyBitsInByteAreSet(byte byteVal, string mask)
        {
            return (AnyBitsInByteAreSet(byteVal, ByteMaskFromStr(mask)));
        }

        public static bool BitsInByteAreClear(byte byteVal, byte mask)
        {
            // An empty mask is always true here.
            return ((byte)(byteVal & mask) == 0);
        }

        public static bool BitsInByteAreClear(byte byteVal, int mask)
        {
            return (BitsInByteAreClear(byteVal, ByteMaskFromInt(mask)));
        }

        public static bool BitsInByteAreClear(byte byteVal, string mask)
        {
            return (BitsInByteAreClear(byteVal, ByteMaskFromStr(mask)));
        }
        #endregion
    }
}
