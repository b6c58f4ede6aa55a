/*
 * Supplies an IBarcodeScanner instance for callers to use.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
	public interface IBarcodeScannerFactory
	{
		IBarcodeScanner GetBarcodeScanner();
	}
}
