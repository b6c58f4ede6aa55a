/*
 * Barcode formats, numbered 0 to 3 in declaration order.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum BarcodeType
    {
        GTIN8_EAN8,
        GTIN13_EAN13,
        GTIN14_EAN14,
        ITF14
    }
}
