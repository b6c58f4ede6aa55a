using System;
using System.Linq;
using System.Text;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// The text, or the fallback when the text is null or empty.
        /// </summary>
        public static string ToString(this string value, string fallback)
        {
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        /// <summary>
        /// The text without any whitespace characters.
        /// </summary>
        public static string RemoveWhitespace(this string value)
        {
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Parses hex digits, two per byte: "0001" gives { 0x00, 0x01 }.
        /// </summary>
        public static byte[] StringToByteArray(this string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>
        /// The value in binary, left-padded with zeros to the length: 48 with 8 gives "00110000".
        /// </summary>
        public static string DecimalToBinary(this long value, int length)
        {
            return Convert.ToString(value, 2).PadLeft(length, '0');
        }

        /// <summary>
        /// Four binary digits per hex digit: "3A" gives "00111010".
        /// </summary>
        public static string HexToBin(this string hex)
        {
            var binary = new StringBuilder();
            foreach (var digit in hex)
            {
                binary.Append(Convert.ToString(Convert.ToInt32(digit.ToString(), 16), 2).PadLeft(4, '0'));
            }
            return binary.ToString();
        }

        /// <summary>
        /// One upper-case hex digit per four binary digits, left-padding to a multiple of four:
        /// "00111010" gives "3A".
        /// </summary>
        public static string BinToHex(this string binary)
        {
            var padded = binary.PadLeft((binary.Length + 3) / 4 * 4, '0');
            var hex = new StringBuilder();
            for (var i = 0; i < padded.Length; i += 4)
            {
                hex.Append(Convert.ToInt32(padded.Substring(i, 4), 2).ToString("X"));
            }
            return hex.ToString();
        }
    }
}
