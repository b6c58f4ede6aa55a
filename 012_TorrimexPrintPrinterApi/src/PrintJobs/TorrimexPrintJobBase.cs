/*
 * Holds the state shared by every print job: its printer, print model, manager and tag
 * distributor, plus the three events that jobs and printers raise through the public Raise
 * methods. It also supplies a time-based job name and disconnects the printer when the job is
 * disposed or finalized.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Melvetor.Squid.Logging.Contract;
using System;

namespace Torrimex.Print.PrinterApi.PrintJobs
{
    public abstract class TorrimexPrintJobBase : IDisposable
    {
        /// <summary>
        /// Assigned by a derived job's InitializeAsync; Dispose disconnects it and sets it back to
        /// null.
        /// </summary>
        public ITorrimexPrinter Printer { get; protected set; }
        public PrintModel PrintModel { get; private set; }
        public IPrintManager PrintManager { get; set; }
        public ITagDistributor TagDistributor { get; set; }

        public event EventHandler<IPrintEventArgs> PrintEvent;
        public event EventHandler<IPrintProgressArgs> PrintSent;
        public event EventHandler<TorrimexPrinterStatus> PrinterStatusChanged;

        private bool disposedValue;

        protected readonly ITemplateService _templateService;
        protected readonly ILogService _logService;
        protected readonly ILocalConfigService _localConfigService;

        public TorrimexPrintJobBase(PrintModel printModel,
                                  ITemplateService templateService,
                                  ILocalConfigService localConfigService,
                                  ILogService logService)
        {
            PrintModel = printModel;
            _templateService = templateService;
            _logService = logService;
            _localConfigService = localConfigService;
        }

        public void RaisePrintEvent(IPrintEventArgs args)
        {
            // With no subscribers, raising any of these events does nothing.
            PrintEvent?.Invoke(this, args);
        }

        public void RaisePrintSentEvent(IPrintProgressArgs args, string lastJobName)
        {
            PrintSent?.Invoke(this, args);
        }

        public void RaisePrinterStatusChangedEvent(TorrimexPrinterStatus status)
        {
            PrinterStatusChanged?.Invoke(this, status);
        }

        protected string GetUniqueJobName()
        {
            // This is the current UTC time of day in milliseconds, formatted with the current
            // culture; for example 45296789.5 becomes "45296789.5".
            string jobName = DateTime.UtcNow.TimeOfDay.TotalMilliseconds.ToString();

            // Short values are left-padded with zeros, so "45296789.5" becomes "00000045296789.5";
            // longer ones keep their last 16 characters.
            jobName = jobName.Length < 16 ? jobName.PadLeft(16, '0') : jobName.Substring(jobName.Length - 16);

            return jobName;
        }
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes the disconnect run at most once, whether reached through Dispose or
            // the finalizer.
            if (!disposedValue)
            {
                Printer?.Disconnect();
                Printer = null;

                disposedValue = true;
            }
        }

        ~TorrimexPrintJobBase()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // After an explicit Dispose the finalizer is suppressed, so the printer is not
            // disconnected a second time.
            GC.SuppressFinalize(this);
        }
    }
}
