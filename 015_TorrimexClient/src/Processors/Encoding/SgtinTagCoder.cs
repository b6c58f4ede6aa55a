using Gs1EpcEncoder.Barcode;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Sgtin;

namespace Torrimex.Client.Processors.Encoding
{
    /// <summary>
    /// Encodes SGTIN tags over Gs1EpcEncoder's Sgtin96Tag. An item reference of 13 digits less the
    /// company prefix carries the indicator digit first; one of 12 digits less the prefix takes
    /// indicator 0.
    /// </summary>
    public class SgtinTagCoder
    {
        /// <summary>
        /// The EPC encodings this coder writes.
        /// </summary>
        public enum EPCEncoding
        {
            SGTIN96
        }

        /// <summary>
        /// The kind of trade item, as its SGTIN filter value.
        /// </summary>
        public enum MerchandiseType
        {
            PosItem = 1
        }

        private readonly Sgtin96Tag _tag;

        /// <summary>
        /// Builds the tag; throws FormatException when the prefix and reference do not make a GTIN
        /// or the serial does not fit 38 bits.
        /// </summary>
        public SgtinTagCoder(EPCEncoding encoding, MerchandiseType merchandiseType, string companyPrefix, string itemReference, long serial)
        {
            SplitIndicator(companyPrefix, itemReference, out var indicator, out var reference);
            _tag = new Sgtin96Tag((SgtinFilter)merchandiseType, companyPrefix, indicator, reference, serial.ToString());
        }

        /// <summary>
        /// The EPC as 24 upper-case hex digits.
        /// </summary>
        public string EPC => _tag.ToHex();

        /// <summary>
        /// The GTIN-14 (with check digit) the prefix and reference make, the form Sgtin.GetGtin
        /// reads from a tag; null when they make none.
        /// </summary>
        public static string ToGtin(MerchandiseType merchandiseType, string companyPrefix, string itemReference)
        {
            if (!SplitIndicator(companyPrefix, itemReference, out var indicator, out var reference))
            {
                return null;
            }

            var gtin = Gtin.GetBarcode(companyPrefix, reference, GtinType.GTIN_14, indicator);
            return gtin == string.Empty ? null : gtin;
        }

        private static bool SplitIndicator(string companyPrefix, string itemReference, out string indicator, out string reference)
        {
            indicator = "0";
            reference = itemReference ?? string.Empty;
            if (string.IsNullOrEmpty(companyPrefix))
            {
                return false;
            }

            if (companyPrefix.Length + reference.Length == 13)
            {
                indicator = reference.Substring(0, 1);
                reference = reference.Substring(1);
            }

            return companyPrefix.Length + reference.Length == 12;
        }
    }
}
