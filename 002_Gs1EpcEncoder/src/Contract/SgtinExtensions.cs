/*
 * Extends ISgtin with a barcode builder that forwards the tag's company prefix, item reference and
 * indicator, plus the chosen GTIN type, to Gtin.GetBarcode.
 */
using Gs1EpcEncoder.Barcode;
using Gs1EpcEncoder.Enum;

namespace Gs1EpcEncoder.Contract
{
    public static class SgtinExtensions
    {
        /// <summary>
        /// Gets GS1 barcode i.e /// 01<GTIN> + 21<SERIAL>
        /// </summary>
        public static string GetBarcode(this ISgtin me, GtinType gtinType)
        {
            return Gtin.GetBarcode(me.CompanyPrefix, me.ItemReference, gtinType, me.Indicator, true);
        }
    }
}
