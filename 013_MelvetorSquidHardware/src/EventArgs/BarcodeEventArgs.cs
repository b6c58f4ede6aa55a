/*
 * Carries one scanned barcode as text; the base for Gs1BarcodeEventArgs.
 */
namespace Melvetor.Squid.Hardware.EventArgs
{
    public class BarcodeEventArgs : System.EventArgs
    {
        public BarcodeEventArgs(string barcode)
        {
            Barcode = barcode;
        }

        public string Barcode { get; set; }
    }
}
