using System;
using System.Collections;
using System.Linq;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Base;

namespace Gs1EpcEncoder.RFID.Grai
{
    /// <summary>
    /// Encoder/decoder for Grai-170 GS1 EPC tags
    /// </summary>
    public class Grai170Tag : GraiTag
    {
        /// <summary>
        /// Binary header value
        /// </summary>
        public const byte BinaryHeader = 0x37;

        /// <summary>
        /// Tag URI scheme value
        /// </summary>
        public const string Scheme = "grai-170";
        
        /// <summary>
        /// Constructor when you already know the Partition
        /// </summary>
        /// <param name="companyPrefix"></param>
        /// <param name="assetType"></param>
        /// <param name="serial"></param>
        public Grai170Tag(GraiFilter filter, byte partition, string companyPrefix, string assetType, string serial, string epc = null)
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
        public Grai170Tag(GraiFilter filter, string companyPrefix, string assetType, string serial)
            : base(Scheme, filter, companyPrefix, assetType, serial)
        {
        }

        /// <summary>
        /// Constructs a new instance from a scheme + URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Grai170Tag FromUri(string uri)
        {
            return FromUri(EpcUri.FromString(uri));
        }

        /// <summary>
        /// Constructs a new instance from a URI
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static Grai170Tag FromUri(EpcUri uri)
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
            return new Grai170Tag((GraiFilter) filter, partition, cp, prefix, serial);
        }

        /// <summary>
        /// Constructs a new instance from a Hex-string
        /// </summary>
        /// <returns></returns>
        public static Grai170Tag FromHex(string epcText)
        {
            // Only a 43-character hex string is accepted; any other length is rejected before
            // decoding.
            Assert.LengthIs("EpcCode", epcText, 43);

            return FromBinary(InternalEngine.HexStringToBitArray(epcText), epcText);
        }

        /// <summary>
        /// Constructs a new instance from an epc tag's bit array
        /// </summary>
        /// <returns></returns>
        public static Grai170Tag FromBinary(BitArray rawBits)
        {
            return FromBinary(rawBits, null);
        }

        private static Grai170Tag FromBinary(BitArray rawBits, string epcHex)
        {
            // The first 8 bits identify the scheme, so any other header is rejected before fields
            // are read.
            var header = InternalEngine.DecodeUInt32(rawBits, 0, 8);
            if (header != BinaryHeader)
            {
                throw new FormatException(
                    string.Format("Invalid EPC Header: 0x{0:X2} (expected 0x{1:X2})", header, BinaryHeader));
            }
            var filter = (byte) InternalEngine.DecodeUInt32(rawBits, 8, 3);
            string cp;
            string prefix;
            byte partition;
            // The partition field starts at bit 11, after 8 header bits and 3 filter bits, and
            // picks the table row that splits company prefix from asset type.
            InternalEngine.DecodePartition(rawBits, PartitionTable, 11, out partition, out cp, out prefix);
            // Bit 58 is 11 plus 3 partition bits plus the 44 bits every partition row uses for
            // prefix and asset type. Unlike grai-96, the serial is decoded as a string.
            var serial = InternalEngine.DecodeString(rawBits, (uint)58, 112);
            return new Grai170Tag((GraiFilter) filter, partition, cp, prefix, serial, epcHex);
        }

        /// <summary>
        /// Gets a binary representation of this EPC
        /// </summary>
        /// <returns></returns>
        public override BitArray ToBitArray()
        {
            // 170 bits: header, filter, partition and the 112-bit serial (16 seven-bit characters)
            // are written at the offsets and widths the decoder reads them from.
            var bits = new BitArray(170);
            //Write header
            InternalEngine.Encode(bits, BinaryHeader, 0, 8);

            //Write filter
            InternalEngine.Encode(bits, Filter, 8, 3);

            //Write partition value and bits
            InternalEngine.EncodePartition(bits, PartitionTable, 11, Partition, CompanyPrefix, AssetType);
            
            //Write serial
            InternalEngine.EncodeString(bits, Serial, (uint)58, (uint)112);

            //Return number array
            return bits;
        }
    }
}
