/*
 * Exposes a printer's queued job count and current job name.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrinterJobStatus
    {
        int QueuedJobCount { get; }
        string CurrentJobName { get; }
    }
}
