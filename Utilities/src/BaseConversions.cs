/*
 * Formats numbers as upper-case hex and pads strings with zeros. The byte-array overload calls the
 * single-value overload for each byte, and that overload builds a composite format such as
 * "{0:X2}" from the requested minimum digit count.
 */
using System;

namespace Utilities
{
    public class BaseConversions
    {
        public static string ToHexString(byte[] byteArray, int minNumOfDigits, bool spaceSeperated)
        {
            string hexString = "";
            foreach (byte b in byteArray)
            {
                if (spaceSeperated)
                {
                    hexString += " ";
                }
                hexString += ToHexString(b, minNumOfDigits);
            }

            // Trim removes the space added before the first byte, so {0x0A,0xFF} with two digits
            // gives "0A FF".
            return (hexString.Trim());
        }

        public static string ToHexString(object numberToConvert, int minNumOfDigits)
        {
            return (String.Format(BuildHexFormatString(minNumOfDigits), numberToConvert));
        }

        private static string BuildHexFormatString(int minNumOfDigits)
        {
            if (minNumOfDigits < 1)
                minNumOfDigits = 1;
            // Counts below 1 become 1. The X specifier accepts only integral values, so a
            // non-integral numberToConvert makes String.Format throw FormatException.
            return ("{0:XN}".Replace("N", minNumOfDigits.ToString()));
        }

        public static string FixMinDigits(string numToFix, int minNumOfDigits)
        {
            string fixedHexStr = numToFix;
            if (fixedHexStr.Length < minNumOfDigits)
            {
                fixedHexStr = BaseConversions.GetRequiredZeroes(minNumOfDigits) + fixedHexStr;
                // Prepending minNumOfDigits zeros and keeping the last minNumOfDigits characters
                // pads "A" with 3 to "000A" and then "00A". A string that is already long enough
                // is returned unchanged and never truncated.
                fixedHexStr = fixedHexStr.Substring(fixedHexStr.Length - minNumOfDigits, minNumOfDigits);
            }
            return (fixedHexStr);
        }

        public static string GetRequiredZeroes(int minNumOfDigits)
        {
            string zeroes = "";
            for (int i = 0; i < minNumOfDigits; i++)
            {
                zeroes += "0";
            }
            return (zeroes);
        }
    }
}
