/*
 * Drives one print through a BarTender label document. InitializeAsync opens the template once on
 * a worker thread, hooks the document's job events and writes every used print property into the
 * document's substrings. It then registers the job with a BartenderPrinter, which listens to this
 * job's PrintEvent. QueuePrintAsync writes a tag number into the document and hands the printer a
 * job name pair with no format text, because BarTender printing works from PrintDocument itself.
 * ClosePrintTemplate undoes the registration and closes the document. The engine's job events are
 * turned into PrintEventArgs and re-raised through the base PrintEvent.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Print.PrinterApi.Printers;
using Torrimex.Print.PrinterApi.Printers.Status;
using Melvetor.Squid.Logging.Contract;
using Seagull.BarTender.Print;
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.PrintJobs
{
    public class BartenderPrintJob : TorrimexPrintJobBase, IPrintJob
    {
        /// <summary>
        /// Opened by InitializeAsync and read directly by BartenderPrinter.SendPrintJob, which
        /// calls Print on it; it stays null until initialization succeeds.
        /// </summary>
        public LabelFormatDocument PrintDocument;
        private TimeSpan _printTime = TimeSpan.Zero;

        public BartenderPrintJob(PrintModel printModel,
                                 ITemplateService templateService,
                                 ILocalConfigService localConfigService,
                                 ILogService logService)
             : base(printModel, templateService, localConfigService, logService)
        {
        }

        public void ClosePrintTemplate()
        {
            try
            {
                // Clearing the printer's job first makes the printer unsubscribe from this job's
                // PrintEvent before the document goes away.
                var printer = this.Printer as BartenderPrinter;

                printer?.SetPrintJob(null);

                // Closing discards any substring values set on the document; any failure while
                // detaching or closing is swallowed.
                PrintDocument?.Close(SaveOptions.DoNotSaveChanges);
            }
            catch
            {
                //ignore
            }
        }

        public void SetPrintManager(IPrintManager parent)
        {
            PrintManager = parent;
        }

        /// <summary>
        /// Asynchronously initializes a document using the path in the print model and the current printer in the base document.
        /// </summary>
        /// <param name="printer">The remote printer the document will be printed on.</param>
        /// <returns></returns>
        public async Task InitializeAsync(ITorrimexPrinter printer)
        {
            Printer = printer;

            
            // Opening, event wiring and substring assignment happen only on the first call; later
            // calls reuse the open document and only rebind the printer.
            if (PrintDocument == null)
            {
                await OpenPrintTemplateAsync();

                CreateEvents(PrintDocument);

                AssignLabelSubStrings();
            }

            // Registration happens on every call, so the printer currently assigned always tracks
            // this job's events.
            var printer2 = this.Printer as BartenderPrinter;
            printer2?.SetPrintJob(this);
        }

        public async Task<TorrimexPrintJobResult> QueuePrintAsync()
        {
            var jobNamePair = new TorrimexPrintJobNamePair();
            
            var tagName = await AssignTagNumberAsync(PrintModel.CurrentPrintQuantity);
            // An empty tag also covers the case with no TagDistributor, so a BarTender job cannot
            // print without one and reports ServerError.
            if (string.IsNullOrEmpty(tagName))
            {
                _logService.LogMessage($"Failed to get tag number for {PrintModel.Name}", Melvetor.Squid.Contract.Enums.ErrorLevel.Error);
                return TorrimexPrintJobResult.ServerError;
            }

            jobNamePair.InternalJobName = GetUniqueJobName();
            // Past the check above tagName is non-empty, so JobName is the tag number here.
            jobNamePair.JobName = !string.IsNullOrEmpty(tagName) ? tagName : jobNamePair.InternalJobName;

            var printCount = 0;

            // A missing or non-numeric "Tag Count" leaves printCount at 0.
            int.TryParse(PrintModel.PrintProperties.GetSubstringValue("Tag Count"), out printCount);

            Printer.PrintFormattedLabel(null, jobNamePair, printCount);

            return TorrimexPrintJobResult.Success;
        }

        private async Task OpenPrintTemplateAsync()
        {
            await Task.Run(() =>
            {
                // A template that is not a LabelFormatDocument fails the cast with
                // InvalidCastException; a null result is turned into ArgumentOutOfRangeException,
                // which surfaces from InitializeAsync.
                PrintDocument = (LabelFormatDocument)_templateService.OpenTemplateDocument(PrintModel.PrintTemplate.TemplatePath, PrintModel.Printer);
                if (PrintDocument == null)
                    throw new ArgumentOutOfRangeException($"The requested Bartender Template {PrintModel.PrintTemplate} on Printer {PrintModel.Printer} is invalid");
            });
        }

        private void AssignLabelSubStrings()
        {
            // Only properties flagged IsUsed are written; a substring the template lacks, or one
            // that throws, is skipped on its own without stopping the rest.
            foreach (var sub in PrintModel.PrintProperties.Where(x => x.IsUsed))
            {
                try
                {
                    PrintDocument.SubStrings.SetSubString(sub.SubStringName, sub.Value);
                }
                catch
                {
                    //skip
                }
            }
        }

        /// <summary>
        /// Gets the tag number from the TagDistributor and assigns it to the Tag Identifier in the Template
        /// </summary>
        /// <param name="currentIndex">The index of the tag that you are requesting</param>
        /// <returns></returns>
        private async Task<string> AssignTagNumberAsync(int currentIndex)
        {
            // Without a distributor nothing is written and the caller sees an empty string.
            if (TagDistributor != null)
            {
                var tagNumber = await TagDistributor.GetTagNumber(currentIndex);
                if (!string.IsNullOrEmpty(tagNumber))
                {
                    // The tag goes into the substring named by the local config's TagIdentifier,
                    // and only when the distributor returned a non-empty value.
                    PrintDocument.SubStrings.SetSubString(_localConfigService.TagIdentifier, tagNumber);
                }

                return tagNumber;
            }

            return string.Empty;
        }


        /// <summary>
        /// The handlers are attached once per document, which the null check in InitializeAsync
        /// preserves.
        /// </summary>
        private void CreateEvents(LabelFormatDocument labelDocument)
        {
            labelDocument.JobCancelled += labelDocument_JobCancelled;
            labelDocument.JobErrorOccurred += labelDocument_JobErrorOccurred;
            labelDocument.JobMonitorErrorOccurred += labelDocument_JobMonitorErrorOccurred;
            labelDocument.JobPaused += labelDocument_JobPaused;
            labelDocument.JobRestarted += labelDocument_JobRestarted;
            labelDocument.JobResumed += labelDocument_JobResumed;
        }

        private void labelDocument_JobResumed(object sender, PrintJobEventArgs e)
        {
            var args = new PrintEventArgs(e.Status, PrintEventType.Job_Resumed);
            RaisePrintEvent(args);
        }

        private void labelDocument_JobRestarted(object sender, PrintJobEventArgs e)
        {
            var args = new PrintEventArgs(e.Status, PrintEventType.Job_Restarted);
            RaisePrintEvent(args);
        }

        private void labelDocument_JobPaused(object sender, PrintJobEventArgs e)
        {
            var args = new PrintEventArgs(e.Status, PrintEventType.Job_Paused);
            RaisePrintEvent(args);
        }

        /// <summary>
        /// Unlike the other handlers, this one carries the error message rather than a job status.
        /// </summary>
        private void labelDocument_JobMonitorErrorOccurred(object sender, MonitorErrorEventArgs e)
        {
            //the engine is unable to check the status of the print job
            var args = new PrintEventArgs(e.Message, PrintEventType.Job_Monitor_Error_Occurred);
            RaisePrintEvent(args);
        }

        private void labelDocument_JobErrorOccurred(object sender, PrintJobEventArgs e)
        {
            var args = new PrintEventArgs(e.Status, PrintEventType.Job_Error_Occurred);
            RaisePrintEvent(args);
        }

        private void labelDocument_JobCancelled(object sender, PrintJobEventArgs e)
        {
            var args = new PrintEventArgs(e.Status, PrintEventType.Job_Cancelled);
            RaisePrintEvent(args);
        }
    }
}
