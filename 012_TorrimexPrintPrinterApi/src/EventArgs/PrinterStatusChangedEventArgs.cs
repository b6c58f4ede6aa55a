/*
 * Describes a printer status change: the printer's name with its previous and new
 * TorrimexPrinterStatus values, set by the constructor but publicly writable afterwards.
 */
using System;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.EventArgs
{
    public class PrinterStatusChangedEventArgs : System.EventArgs
    {
        public string PrinterName { get; set; }
        public TorrimexPrinterStatus OldStatus { get; set; }
        public TorrimexPrinterStatus NewStatus { get; set; }

        public PrinterStatusChangedEventArgs(string printerName, TorrimexPrinterStatus oldStatus, TorrimexPrinterStatus newStatus)
        {
            PrinterName = printerName;
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
