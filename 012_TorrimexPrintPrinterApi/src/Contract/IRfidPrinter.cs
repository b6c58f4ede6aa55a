/*
 * An RFID printer contract that prints formatted labels with a job name pair, returning a bool,
 * and connects asynchronously. It can start printing, empty its spool and start or stop status
 * monitoring. Events report printed tags as strings, printer errors and status changes, and
 * GetNativePrinterStatus returns an RfidPrinterStatus.
 */
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using Torrimex.Print.PrinterApi.Printers.Status;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IRfidPrinter
    {
        event EventHandler<string> OnPrintTag;
        event EventHandler<Implementation.PrintEventArgs> OnPrinterError;
        event EventHandler<PrinterStatusChangedEventArgs> OnPrinterStatusChanged;

        int MaxQueueSize { get; }
        string Name { get; }

        void StartPrinting();
        void EmptySpool();
        void StartStatusMonitoring();
        void StopStatusMonitoring();
        RfidPrinterStatus GetNativePrinterStatus();
        bool PrintFormattedLabel(string labelFormat, TorrimexPrintJobNamePair jobNamePair);
        Task<bool> StartConnectionAsync();
    }
}
