/*
 * A scanner variant that also accepts barcodes passed in through SubmitBarcode.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IDummyBarcodeScanner : IBarcodeScanner
    {
        void SubmitBarcode(string barcode);
    }
}
