/*
 * Printer whose printing goes through the BarTender document of the BartenderPrintJob currently
 * assigned to it. SetPrintJob subscribes to that job's PrintEvent, and the handler translates job
 * events into communication, operational and functional status values. SendPrintJob ignores the
 * format text and calls Print on the job's document on a background task. It reports the outcome
 * through OnPrintJobUpdated. Status polling does nothing here, so the printer's status changes
 * only through those job events.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.PrintJobs;
using Torrimex.Print.PrinterApi.Printers.Status;
using Melvetor.Squid.Logging.Contract;
using Seagull.BarTender.Print;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Printers
{
    public class BartenderPrinter : TorrimexPrinterBase, ITorrimexPrinter
    {
        /// <summary>
        /// Set and cleared by BartenderPrintJob through SetPrintJob; SendPrintJob reads it to find
        /// the document to print.
        /// </summary>
        private IPrintJob _printJob;

        public int MaxQueueSize
        {
            get { return 10; }
        }

        public int MaxCommsRetryCount
        {
            get { return 5; }
        }

        /// <summary>
        /// Interval values in milliseconds, overriding the base monitoring intervals.
        /// </summary>
        protected override int _activeMonitoringInterval => 250;

        protected override int _standbyMonitoringInterval => 2000;

        public BartenderPrinter(string name, ILogService logger) : base(name, logger)
        {
        }

        public override void Connect()
        {
            base.Connect();
        }

        public override void Disconnect()
        {
            base.Disconnect();
        }


        public void EmptySpool()
        {
        }

        /// <summary>
        /// Sets or Clears the printJob when a new job is assigned.
        /// </summary>
        /// <param name="printJob"></param>
        public void SetPrintJob(IPrintJob printJob)
        {
            //If we alreay have a job, we want to disassociate the events..
            if (_printJob != null)
            {
                // The previous job is unsubscribed so its later events no longer change this
                // printer's status.
                _printJob.PrintEvent -= _printJob_PrintEvent;
            }

            _printJob = printJob;

            //If we have a new job to associate, we want to add the events..
            if (_printJob != null)
            {
                //Make sure we don't add twice.  Could probably jusst blindly remove with no harmful effects..
                _printJob.PrintEvent -= _printJob_PrintEvent;
                // The removal just above keeps the handler attached only once even when the same
                // job is assigned again.
                _printJob.PrintEvent += _printJob_PrintEvent;
            }
        }

        private void _printJob_PrintEvent(object sender, IPrintEventArgs e)
        {
            // Event types not listed here leave the status unchanged.
            switch (e.GetPrintEventType())
            {
                case PrintEventType.Job_Cancelled:
                    // A cancelled job leaves the printer connected but offline, stopped without an
                    // error.
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Offline, TorrimexPrinterFunctionalStatus.Print_Stop_No_Error);
                    break;
                case PrintEventType.Job_Error_Occurred:
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Error, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Unknown_Error);
                    break;
                case PrintEventType.Job_Monitor_Error_Occurred:
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Error, TorrimexPrinterOperationalStatus.Offline_Error, TorrimexPrinterFunctionalStatus.Other_Error);
                    break;
                case PrintEventType.Job_Paused:
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online, TorrimexPrinterFunctionalStatus.No_Errors);
                    break;
                // Restored, restarted and resumed jobs all mark the printer as online and
                // printing.
                case PrintEventType.Job_Restored:
                case PrintEventType.Job_Restarted:
                case PrintEventType.Job_Resumed:
                    PrinterStatus.UpdateStatus(TorrimexPrinterComStatus.Connected, TorrimexPrinterOperationalStatus.Online_Printing, TorrimexPrinterFunctionalStatus.No_Errors);
                    break;
                default:
                    break;
            }
        }

        protected override void MonitorPrinterStatus()
        {
            //nothing to do here...
        }

        protected override async Task<bool> SendPrintJob(string format, TorrimexPrintJobNamePair jobNamePair)
        {
            // With no BarTender job assigned there is no document to print, so failure is reported
            // at once and false is returned.
            if (!(_printJob is BartenderPrintJob))
            {
                OnPrintJobUpdated(new PrintJobUpdateEventArgs(jobNamePair.JobName, jobNamePair.InternalJobName, false));
                return false;
            }

            //hard code this to async
            var printTask = Task.Run(() =>
            {
                // This stores the pair in the base class field, from inside the background task.
                _currentJobNamePair = jobNamePair;

                var printJob = _printJob as BartenderPrintJob;

                Result result;
                try
                {
                    // The internal job name is passed as the BarTender job name, and any exception
                    // from Print is reported as a failure.
                    result = printJob.PrintDocument.Print(_currentJobNamePair.InternalJobName, -1);
                }
                catch (System.Exception)
                {
                    result = Result.Failure;
                }

                if (result == Result.Success)
                    OnPrintJobUpdated(new PrintJobUpdateEventArgs(_currentJobNamePair.JobName, _currentJobNamePair.InternalJobName, true));
                else
                {
                    OnPrintJobUpdated(new PrintJobUpdateEventArgs(_currentJobNamePair.JobName, _currentJobNamePair.InternalJobName, false));
                }

                return result;
            });

            return true;
        }
    }
}
