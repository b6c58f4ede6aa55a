/*
 * A printer contract with synchronous Connect and Disconnect, label printing per batch number with
 * a bool result, job cancellation, spool emptying and status monitoring. It reports its queue
 * limit and comms retry count, returns job and printer status, and raises error, status change and
 * job update events.
 */
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using System;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface ITorrimexPrinter
    {
        event EventHandler<Implementation.PrintEventArgs> OnPrinterError;
        event EventHandler<PrinterStatusChangedEventArgs> OnPrinterStatusChanged;
        event EventHandler<PrintJobUpdateEventArgs> PrintJobUpdateEvent;

        int MaxQueueSize { get; }
        int MaxCommsRetryCount { get; }
        string Name { get; }

        void StartPrinting();
        void Connect();
        void Disconnect();
        void EmptySpool();
        void StartStatusMonitoring();
        void StopStatusMonitoring();
        IPrinterJobStatus GetPrinterJobStatus();
        TorrimexPrinterStatus GetPrinterStatus();
        bool PrintFormattedLabel(string labelFormat, TorrimexPrintJobNamePair jobNamePair, int batchNumber);
        void CancelCurrentJob();
    }
}
