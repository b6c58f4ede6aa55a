using System;
using System.Linq;
using Gs1EpcEncoder.Contract;
using Gs1EpcEncoder.Enum;
using Gs1EpcEncoder.RFID.Sgtin;
using Melvetor.Squid.Hardware.Contract.Model;
using Torrimex.Client.Model.Dto.Skus;

namespace Torrimex.Client.Processors.Encoding
{
    /// <summary>
    /// Matches SGTIN-96 tags to SKUs by GTIN-14, the form SgtinTagCoder.ToGtin builds.
    /// </summary>
    public static class Sgtin
    {
        /// <summary>
        /// The GTIN-14 of an SGTIN-96 tag, or null when the tag number is not one.
        /// </summary>
        public static string GetGtin(IRfidTag tag)
        {
            var tagNumber = tag?.TagNumber;
            if (tagNumber == null || tagNumber.Length != 24 || !tagNumber.All(System.Uri.IsHexDigit))
            {
                return null;
            }

            try
            {
                return Sgtin96Tag.FromHex(tagNumber).GetBarcode(GtinType.GTIN_14);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the GTIN is the one the SKU's company prefix and item reference make, or its
        /// barcode number (ignoring case). An empty GTIN never matches.
        /// </summary>
        public static bool MatchesGtin(this BaseSkuDto sku, string gtin)
        {
            return !string.IsNullOrEmpty(gtin)
                && (gtin == SgtinTagCoder.ToGtin(SgtinTagCoder.MerchandiseType.PosItem, sku.CompanyPrefix, sku.ItemReference)
                    || gtin.Equals(sku.BarcodeNumber, StringComparison.OrdinalIgnoreCase));
        }
    }
}
