/*
 * Runs an asynchronous service for a chosen print model type and reports label reads, labels not
 * found, generated print jobs and connected device failures through events; SetActivePrinter takes
 * a printer name and a template path.
 */
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IFastTaggingService
    {
        event EventHandler<FastTagScan> OnLabelRead;
        event EventHandler<FastTagPrintJobGeneratedEventArgs> OnPrintJobGenerated;
        event EventHandler<FastTagScan> OnLabelNotFound;

        event EventHandler OnConnectedDeviceFailure;

        Task StartServiceAsync(PrintModelType printModelType);

        void StopService();

        void SetActivePrinter(string printerName, string templatePath);
    }
}
