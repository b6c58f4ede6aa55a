using System;
using System.Collections;
using System.Text;

namespace Gs1EpcEncoder.RFID.Base
{
    /// <summary>
    /// Bit-level reading and writing of EPC fields. Bit 0 of a BitArray is the first (most
    /// significant) bit of the EPC; every field is written most significant bit first.
    /// </summary>
    internal static class InternalEngine
    {
        /// <summary>
        /// One row of a partition table: the bits and digits of the company prefix (1) and of
        /// the field that follows it (2).
        /// </summary>
        internal class Partition
        {
            public int Bits1 { get; set; }
            public int Digits1 { get; set; }
            public int Bits2 { get; set; }
            public int Digits2 { get; set; }
        }

        /// <summary>
        /// Turns hex text into bits, 4 to a digit; throws FormatException for a non-hex character.
        /// </summary>
        public static BitArray HexStringToBitArray(string hex)
        {
            var bits = new BitArray(hex.Length * 4);
            for (var i = 0; i < hex.Length; i++)
            {
                Encode(bits, (ulong)Convert.ToInt32(hex[i].ToString(), 16), (uint)(i * 4), 4);
            }
            return bits;
        }

        /// <summary>
        /// Turns bits into upper-case hex text; a last partial digit is padded with zero bits.
        /// </summary>
        public static string BitArrayToHexString(BitArray bits)
        {
            var padded = new BitArray((bits.Length + 3) / 4 * 4);
            for (var i = 0; i < bits.Length; i++)
            {
                padded[i] = bits[i];
            }
            var sb = new StringBuilder();
            for (uint i = 0; i < padded.Length; i += 4)
            {
                sb.Append(ReadUInt64(padded, i, 4).ToString("X"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads an unsigned number of up to 32 bits.
        /// </summary>
        public static uint DecodeUInt32(BitArray bits, uint offset, uint length)
        {
            return (uint)ReadUInt64(bits, offset, length);
        }

        /// <summary>
        /// Reads an unsigned number of up to 64 bits.
        /// </summary>
        public static ulong ReadUInt64(BitArray bits, uint offset, uint length)
        {
            if (offset + length > bits.Length)
            {
                throw new FormatException(string.Format("EPC is too short: {0} bits, needs {1}", bits.Length, offset + length));
            }
            ulong value = 0;
            for (var i = offset; i < offset + length; i++)
            {
                value = (value << 1) | (bits[(int)i] ? 1UL : 0UL);
            }
            return value;
        }

        /// <summary>
        /// Writes an unsigned number into length bits; throws when it does not fit.
        /// </summary>
        public static void Encode(BitArray bits, ulong value, uint offset, uint length)
        {
            if (length < 64 && value >> (int)length != 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, string.Format("Value does not fit in {0} bits", length));
            }
            for (var i = 0; i < length; i++)
            {
                bits[(int)(offset + length - 1 - i)] = ((value >> i) & 1) == 1;
            }
        }

        /// <summary>
        /// Reads the 3-bit partition value at offset, then the two numeric fields its table row
        /// sizes, as zero-padded digit strings.
        /// </summary>
        public static void DecodePartition(BitArray bits, Partition[] table, uint offset, out byte partition, out string first, out string second)
        {
            partition = (byte)DecodeUInt32(bits, offset, 3);
            if (partition >= table.Length)
            {
                throw new FormatException("Invalid partition value: " + partition);
            }
            var row = table[partition];
            first = DecodeDigits(bits, offset + 3, row.Bits1, row.Digits1);
            second = DecodeDigits(bits, offset + 3 + (uint)row.Bits1, row.Bits2, row.Digits2);
        }

        /// <summary>
        /// Writes the 3-bit partition value at offset, then the two numeric fields sized by its
        /// table row; their digit counts must match the row.
        /// </summary>
        public static void EncodePartition(BitArray bits, Partition[] table, uint offset, byte partition, string first, string second)
        {
            if (partition >= table.Length)
            {
                throw new ArgumentOutOfRangeException(nameof(partition), partition, "Invalid partition value");
            }
            var row = table[partition];
            if (first.Length != row.Digits1 || second.Length != row.Digits2)
            {
                throw new FormatException(string.Format("Partition {0} needs {1} + {2} digits, got {3} + {4}",
                    partition, row.Digits1, row.Digits2, first.Length, second.Length));
            }
            Encode(bits, partition, offset, 3);
            Encode(bits, ParseDigits(first), offset + 3, (uint)row.Bits1);
            Encode(bits, ParseDigits(second), offset + 3 + (uint)row.Bits1, (uint)row.Bits2);
        }

        /// <summary>
        /// Reads 7-bit characters up to the first all-zero one or the end of the field.
        /// </summary>
        public static string DecodeString(BitArray bits, uint offset, uint length)
        {
            var sb = new StringBuilder();
            for (var i = offset; i + 7 <= offset + length; i += 7)
            {
                var c = (char)ReadUInt64(bits, i, 7);
                if (c == 0)
                {
                    break;
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes the text as 7-bit characters, zero-filling the rest of the field; throws when
        /// it does not fit or holds a character outside 1-127.
        /// </summary>
        public static void EncodeString(BitArray bits, string value, uint offset, uint length)
        {
            if (value.Length * 7 > length)
            {
                throw new ArgumentException(string.Format("At most {0} characters fit in {1} bits", length / 7, length), nameof(value));
            }
            for (var i = 0; i < value.Length; i++)
            {
                if (value[i] == 0 || value[i] > 127)
                {
                    throw new ArgumentException("Not a 7-bit character: " + value[i], nameof(value));
                }
                Encode(bits, value[i], offset + (uint)i * 7, 7);
            }
            for (var i = offset + (uint)value.Length * 7; i < offset + length; i++)
            {
                bits[(int)i] = false;
            }
        }

        private static string DecodeDigits(BitArray bits, uint offset, int bitCount, int digits)
        {
            var value = ReadUInt64(bits, offset, (uint)bitCount);
            if (value.ToString().Length > digits && !(digits == 0 && value == 0))
            {
                throw new FormatException(string.Format("Value {0} has more than {1} digits", value, digits));
            }
            return digits == 0 ? string.Empty : value.ToString().PadLeft(digits, '0');
        }

        private static ulong ParseDigits(string digits)
        {
            foreach (var c in digits)
            {
                if (c < '0' || c > '9')
                {
                    throw new FormatException("Not a digit string: " + digits);
                }
            }
            return digits.Length == 0 ? 0 : ulong.Parse(digits);
        }
    }
}
