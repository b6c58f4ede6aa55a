using System;
using System.Collections;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Base;

namespace Gs1EpcEncoder.RFID.Sgtin
{
    /// <summary>
    /// Encoder/decoder for SGTIN-96 GS1 EPC tags: 8-bit header, 3-bit filter, 3-bit partition,
    /// 44 bits of company prefix and indicator + item reference, 38-bit numeric serial.
    /// </summary>
    public class Sgtin96Tag : Gs1EpcTag, ISgtin
    {
        /// <summary>
        /// Binary header value
        /// </summary>
        public const byte BinaryHeader = 0x30;

        /// <summary>
        /// Tag URI scheme value
        /// </summary>
        public const string Scheme = "sgtin-96";

        /// <summary>
        /// The row index is the partition value. Each row splits 44 bits and 13 digits between
        /// company prefix and indicator + item reference.
        /// </summary>
        internal static InternalEngine.Partition[] PartitionTable = {
            new InternalEngine.Partition{Bits1 = 40, Digits1 = 12, Bits2 = 4, Digits2 = 1},
            new InternalEngine.Partition{Bits1 = 37, Digits1 = 11, Bits2 = 7, Digits2 = 2},
            new InternalEngine.Partition{Bits1 = 34, Digits1 = 10, Bits2 = 10, Digits2 = 3},
            new InternalEngine.Partition{Bits1 = 30, Digits1 = 9, Bits2 = 14, Digits2 = 4},
            new InternalEngine.Partition{Bits1 = 27, Digits1 = 8, Bits2 = 17, Digits2 = 5},
            new InternalEngine.Partition{Bits1 = 24, Digits1 = 7, Bits2 = 20, Digits2 = 6},
            new InternalEngine.Partition{Bits1 = 20, Digits1 = 6, Bits2 = 24, Digits2 = 7}
        };

        private readonly SgtinFilter _filter;
        private readonly string _companyPrefix;
        private readonly string _indicator;
        private readonly string _itemReference;
        private readonly string _serial;

        /// <summary>
        /// Creates a tag from its components. The company prefix (6-12 digits) and item
        /// reference (without indicator) make 12 digits; the indicator is one digit.
        /// </summary>
        public Sgtin96Tag(SgtinFilter filter, string companyPrefix, string indicator, string itemReference, string serial)
            : this(filter, companyPrefix, indicator, itemReference, serial, null)
        {
        }

        private Sgtin96Tag(SgtinFilter filter, string companyPrefix, string indicator, string itemReference, string serial, string epc)
        {
            if (companyPrefix.Length < 6 || companyPrefix.Length > 12)
            {
                throw new FormatException("CompanyPrefix has invalid length.");
            }
            if (indicator.Length != 1 || companyPrefix.Length + itemReference.Length != 12)
            {
                throw new FormatException("Indicator must be 1 digit and Company Prefix + Item Reference 12 digits");
            }
            _filter = filter;
            _companyPrefix = companyPrefix;
            _indicator = indicator;
            _itemReference = itemReference;
            _serial = serial;
            _epc = epc;
        }

        /// <summary>
        /// Constructs a new instance from a scheme + URI, e.g. urn:epc:tag:sgtin-96:3.0614141.812345.6789
        /// </summary>
        public static Sgtin96Tag FromUri(string uri)
        {
            return FromUri(EpcUri.FromString(uri));
        }

        /// <summary>
        /// Constructs a new instance from a URI; its parts are filter, company prefix,
        /// indicator + item reference and serial.
        /// </summary>
        public static Sgtin96Tag FromUri(EpcUri uri)
        {
            ValidateUri(uri, Scheme, 4);
            var parts = uri.Parts;
            var indicatorAndItem = parts[2];
            if (indicatorAndItem.Length == 0)
            {
                throw new FormatException("Missing indicator and item reference");
            }
            return new Sgtin96Tag((SgtinFilter)byte.Parse(parts[0]), parts[1], indicatorAndItem.Substring(0, 1), indicatorAndItem.Substring(1), parts[3]);
        }

        /// <summary>
        /// Constructs a new instance from a 24-digit hex string
        /// </summary>
        public static Sgtin96Tag FromHex(string epcText)
        {
            Assert.LengthIs("EpcCode", epcText, 24);
            return FromBinary(InternalEngine.HexStringToBitArray(epcText), epcText);
        }

        /// <summary>
        /// Constructs a new instance from an epc tag's bit array
        /// </summary>
        public static Sgtin96Tag FromBinary(BitArray rawBits)
        {
            return FromBinary(rawBits, null);
        }

        private static Sgtin96Tag FromBinary(BitArray rawBits, string epcHex)
        {
            var header = InternalEngine.DecodeUInt32(rawBits, 0, 8);
            if (header != BinaryHeader)
            {
                throw new FormatException(
                    string.Format("Invalid EPC Header: 0x{0:X2} (expected 0x{1:X2})", header, BinaryHeader));
            }
            var filter = (SgtinFilter)InternalEngine.DecodeUInt32(rawBits, 8, 3);
            InternalEngine.DecodePartition(rawBits, PartitionTable, 11, out _, out var cp, out var indicatorAndItem);
            var serial = InternalEngine.ReadUInt64(rawBits, 58, 38);
            return new Sgtin96Tag(filter, cp, indicatorAndItem.Substring(0, 1), indicatorAndItem.Substring(1), serial.ToString(), epcHex);
        }

        /// <summary>
        /// Gets the filter value
        /// </summary>
        public SgtinFilter Filter
        {
            get { return _filter; }
        }

        /// <summary>
        /// Gets the company prefix
        /// </summary>
        public string CompanyPrefix
        {
            get { return _companyPrefix; }
        }

        /// <summary>
        /// Gets the item reference, without the indicator
        /// </summary>
        public string ItemReference
        {
            get { return _itemReference; }
        }

        /// <summary>
        /// Gets the indicator digit
        /// </summary>
        public string Indicator
        {
            get { return _indicator; }
        }

        /// <summary>
        /// Gets the serial
        /// </summary>
        public string Serial
        {
            get { return _serial; }
        }

        /// <summary>
        /// Gets a binary representation of this EPC. The serial must be a number below 2^38
        /// without leading zeros.
        /// </summary>
        public override BitArray ToBitArray()
        {
            if (Serial.Length > 1 && Serial[0] == '0')
            {
                throw new FormatException("SGTIN-96 serial must not have leading zeros");
            }
            var bits = new BitArray(96);
            InternalEngine.Encode(bits, BinaryHeader, 0, 8);
            InternalEngine.Encode(bits, (byte)Filter, 8, 3);
            InternalEngine.EncodePartition(bits, PartitionTable, 11, (byte)(12 - CompanyPrefix.Length), CompanyPrefix, Indicator + ItemReference);
            InternalEngine.Encode(bits, ulong.Parse(Serial), 58, 38);
            return bits;
        }

        /// <summary>
        /// Gets an EpcUri representation of this instance
        /// </summary>
        public override EpcUri ToUri()
        {
            return new EpcUri(EpcUriType.Tag, Scheme, ((byte)Filter).ToString(), CompanyPrefix, Indicator + ItemReference, Serial);
        }
    }
}
