/*
 * Schedules a print job for a given running time and returns its result asynchronously; it can
 * also stop the current job, remove a job and report scheduler errors.
 */
using Torrimex.Print.PrinterApi.EventArgs;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintJobScheduler
    {
        event EventHandler<Implementation.PrintEventArgs> SchedulerError;

        Task<TorrimexPrintJobResult> SchedulePrintJobAsync(IPrintJob printJob, DateTime runningTime);

        void StopCurrentJob();

        void RemoveFromSchedule(IPrintJob printJob);
    }
}
