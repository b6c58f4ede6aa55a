using System;
using System.Collections;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Base;

namespace Gs1EpcEncoder.RFID.Grai
{
    /// <summary>
    /// Encoder/decoder for Grai-96 GS1 EPC tags
    /// </summary>
    public class Grai96Tag : GraiTag
    {
        /// <summary>
        /// Binary header value
        /// </summary>
        public const byte BinaryHeader = 0x33;

        /// <summary>
        /// Tag URI scheme value
        /// </summary>
        public const string Scheme = "grai-96";
        
        /// <summary>
        /// Constructor when you already know the Partition
        /// </summary>
        /// <param name="companyPrefix"></param>
        /// <param name="assetType"></param>
        /// <param name="serial"></param>
        public Grai96Tag(GraiFilter filter, byte partition, string companyPrefix, string assetType, string serial, string epc = null)
            : base(Scheme, filter, partition, companyPrefix, assetType, serial)
        {
            // Keeps the hex text the tag was decoded from; it is null when the tag was built from
            // components or bits.
            _epc = epc;
        }
        
        /// <summary>
        /// Constructor which will automatically figure out the Partition from the Company Prefix
        /// </summary>
        /// <param name="companyPrefix"></param>
        /// <param name="assetType"></param>
        /// <param name="serial"></param>
        public Grai96Tag(GraiFilter filter, string companyPrefix, string assetType, string serial)
            : base(Scheme, filter, companyPrefix, assetType, serial)
        {
        }

        /// <summary>
        /// Constructs a new instance from a scheme + URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Grai96Tag FromUri(string uri)
        {
            return FromUri(EpcUri.FromString(uri));
        }

        /// <summary>
        /// Constructs a new instance from a URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Grai96Tag FromUri(EpcUri uri)
        {
            // The parts are read by position below as filter, company prefix, asset type and
            // serial.
            ValidateUri(uri, Scheme, 4);
            var parts = uri.Parts;
            // byte.Parse throws for a non-numeric filter or one above 255.
            var filter = byte.Parse(parts[0]);
            var cp = parts[1];
            var prefix =parts[2];
            var serial = parts[3];
            // The partition is not carried in the URI, so it is derived from the company prefix
            // length.
            var partition = CalculatePartition(cp);
            return new Grai96Tag((GraiFilter) filter, partition, cp, prefix, serial);
        }

        /// <summary>
        /// Constructs a new instance from a Hex-string
        /// </summary>
        /// <returns></returns>
        public static Grai96Tag FromHex(string epcText)
        {
            // 24 hex characters at 4 bits each give the 96 bits of this scheme.
            Assert.LengthIs("EpcCode", epcText, 3*8);

            return FromBinary(InternalEngine.HexStringToBitArray(epcText), epcText);
        }

        /// <summary>
        /// Constructs a new instance from an epc tag's bit array
        /// </summary>
        /// <returns></returns>
        public static Grai96Tag FromBinary(BitArray rawBits)
        {
            return FromBinary(rawBits, null);
        }

        private static Grai96Tag FromBinary(BitArray rawBits, string epcHex)
        {
            var header = InternalEngine.DecodeUInt32(rawBits, 0, 8);
            if (header != BinaryHeader)
            {
                throw new FormatException(
                    string.Format("Invalid EPC Header: 0x{0:X2} (expected 0x{1:X2})", header, BinaryHeader));
            }
            // Offset 8, 3 bits: the filter follows the 8-bit header, so its value is 0 to 7.
            var filter = (byte) InternalEngine.DecodeUInt32(rawBits, 0x08, 0x03);
            string cp;
            string prefix;
            byte partition;
            InternalEngine.DecodePartition(rawBits, PartitionTable, 11, out partition, out cp, out prefix);
            // 0x3a is bit 58 and 0x26 is 38 bits, so the serial ends at bit 96 and is at most
            // 274877906943. Turning the number into a decimal string drops any leading zeros.
            var serial = InternalEngine.ReadUInt64(rawBits, 0x3a, 0x26);
            return new Grai96Tag((GraiFilter)filter, partition, cp, prefix, serial.ToString(), epcHex);
        }

        /// <summary>
        /// Gets a binary representation of this EPC
        /// </summary>
        /// <returns></returns>
        public override BitArray ToBitArray()
        {
            // 58 bits of header, filter, partition and key fields plus the 38-bit serial fill
            // exactly 96 bits. ulong.Parse throws for a serial that is not all digits.
            var bits = new BitArray(96);                //Create 96 bit array

            //Write header
            InternalEngine.Encode(bits, BinaryHeader, 0, 8);

            //Write item filter
            InternalEngine.Encode(bits, Filter, 8, 3);

            //Write partition value and bits
            InternalEngine.EncodePartition(bits, PartitionTable, 11, Partition, CompanyPrefix, AssetType);

            //Write serial
            InternalEngine.Encode(bits, ulong.Parse(Serial), 0x3a, 0x26);

            //Return number array
            return bits;
        }
    }
}
