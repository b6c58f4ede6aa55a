/*
 * Immutable barcode scan outcome that holds the decoded text and its symbology.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Enum;

    public class BcScanResult
    {
        public string BarcodeString { get; private set; }

        public BarcodeSymbology BarcodeSymbology { get; private set; }

        public BcScanResult(string barcode, BarcodeSymbology type)
        {
            // Trims whitespace first and then NUL characters from both ends, so " 123\0" becomes
            // "123"; a null barcode stays null.
            BarcodeString = barcode?.Trim().Trim(new[] { (char)0x00 });
            BarcodeSymbology = type;
        }

        /// <summary>
        /// Pairs a null barcode with INVALID symbology.
        /// </summary>
        public static BcScanResult EmptyResult()
        {
            return new BcScanResult(null, BarcodeSymbology.INVALID);
        }
    }
}
