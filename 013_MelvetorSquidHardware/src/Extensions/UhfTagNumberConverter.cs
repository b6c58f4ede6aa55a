/*
 * String helpers for UHF tag numbers: conversions between hex and integers, a hex format test, and
 * conversion of ASCII text to and from hex. PaddedAscii2Hex adds zero padding that Hex2Ascii does
 * not remove, so a round trip adds NUL characters.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace Melvetor.Squid.Hardware.Extensions
{
    public static class UhfTagNumberConverter
    {
        public static int HexString2Int(this string hexStrring)
        {
            return int.Parse(hexStrring, System.Globalization.NumberStyles.HexNumber);
        }

        public static string Int2HexString(this int number)
        {
            return number.ToString("X");
        }

        public static string Int2HexString(this ushort number)
        {
            return number.ToString("X");
        }

        public static string PaddedAscii2Hex(string asciiString)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in asciiString)
            {
                int tmp = c;
                // Each character becomes at least two uppercase hex digits of its code, e.g. A
                // becomes 41.
                sb.Append(string.Format("{0:X2}", System.Convert.ToUInt32(tmp.ToString())));
            }

            // Zero pad to a multiple of 4 hex characters
            while (sb.ToString().Length % 4 > 0)
            {
                sb.Append('0');
            }

            // Zero pad to make up 12 bytes
            while (sb.Length < 24)
            {
                // Example: AB becomes 4142, then 20 zeros go in front to make 24 characters;
                // longer results are never cut.
                sb.Insert(0, '0');
            }

            return sb.ToString();
        }

        public static string Hex2Ascii(string hexValue)
        {
            string returnValue = "";
            while (hexValue.Length > 0)
            {
                // Takes two hex digits per character, so an odd-length input throws on the last
                // Substring.
                returnValue += System.Convert.ToChar(System.Convert.ToUInt32(hexValue.Substring(0, 2), 16)).ToString();
                hexValue = hexValue.Substring(2);
            }
            return returnValue;
        }

        /// <summary>
        /// Matches one or more hex digits spanning the whole string, apart from the single trailing
        /// newline that \Z allows; an empty string does not match.
        /// </summary>
        public static bool IsHexString(this string testString) => Regex.IsMatch(testString, @"\A\b[0-9a-fA-F]+\b\Z");
    }
}
