/*
 * Plain snapshot of queue length and current job name, built by GetPrinterJobStatus.
 */
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Printers
{
    public class PrinterJobStatus : IPrinterJobStatus
    {
        public int QueuedJobCount { get; set; }
        public string CurrentJobName { get; set; }
    }


}
