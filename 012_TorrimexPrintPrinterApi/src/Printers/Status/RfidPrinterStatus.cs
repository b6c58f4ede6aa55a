namespace Torrimex.Print.PrinterApi.Printers.Status
{
    /// <summary>
    /// The native status an RFID printer reports (IRfidPrinter.GetNativePrinterStatus).
    /// </summary>
    public class RfidPrinterStatus
    {
    }
}
