/*
 * Manages a printer's job buffer: jobs are added and removed asynchronously, loaded from the state
 * machine and saved, and the manager can be started, paused or have its scheduler terminated.
 * Events report job list updates and PrinterException errors.
 */
using Torrimex.Print.PrinterApi.Implementation;
using System;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintManager
    {
        event EventHandler<JobListUpdatedEventArgs> JobListUpdated;
        event EventHandler<PrinterException> PrintManagerError;

        bool IsPaused { get; set; }
        string PrinterName { get; }
        string PrintStatus { get; }
        System.Collections.Generic.IList<IPrintJob> GetPrintJobCollection();
        Task TerminateSchedulerAsync();
        Task LoadJobsFromStateMachineAsync();
        int GetPendingJobCount();
        Task StartAsync();
        Task PauseAsync();
        Task AddToPrintBufferAsync(IPrintJob printJob);
        Task<bool> TryRemoveFromPrintBufferAsync(IPrintJob printJob);
        Task SaveCurrentPrintJobAsync();
    }
}
