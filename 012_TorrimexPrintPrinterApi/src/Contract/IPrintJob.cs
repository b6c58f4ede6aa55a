/*
 * A disposable print job bound to a print model. It is initialised asynchronously with a printer
 * and then queued, and it carries a tag distributor and a print manager. It can close its template
 * and raises print events and print-sent progress events with the last job name.
 */
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintJob : IDisposable
    {
        event EventHandler<IPrintEventArgs> PrintEvent;
        event EventHandler<IPrintProgressArgs> PrintSent;

        ITorrimexPrinter Printer { get; }

        PrintModel PrintModel { get; }

        ITagDistributor TagDistributor { get; set; }

        IPrintManager PrintManager { get; set; }

        Task<TorrimexPrintJobResult> QueuePrintAsync();

        Task InitializeAsync(ITorrimexPrinter printer);

        void ClosePrintTemplate();

        void RaisePrintEvent(IPrintEventArgs args);

        void RaisePrintSentEvent(IPrintProgressArgs args, string lastJobName);
    }
}
