using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    /// <summary>
    /// The program's print queues: one print manager per printer, started with the jobs it saved,
    /// each job given its tag numbers (the existing item's tag, or numbers reserved for its SKU).
    /// A queue that stops on a failed job stays paused until StartPausedQueues.
    /// </summary>
    public class PrintQueueService : IDisposable
    {
        private readonly IPrintSchedulerFactory _printSchedulerFactory;
        private readonly ITagDistributorFactory _tagDistributorFactory;
        private readonly IOrderProcessorService _orderProcessorService;
        private readonly PrintedTagService _printedTagService;
        private readonly IStateMachine<PrinterSettingModel> _printerSettings;
        private readonly Dictionary<string, IPrintManager> _printManagers = new Dictionary<string, IPrintManager>();
        private readonly Dictionary<IPrintManager, Task> _runningQueues = new Dictionary<IPrintManager, Task>();
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// A print manager (the sender) reports a failed job or printer.
        /// </summary>
        public event EventHandler<PrinterException> PrintManagerError;

        /// <summary>
        /// A print manager's (the sender's) queue changed.
        /// </summary>
        public event EventHandler<JobListUpdatedEventArgs> JobListUpdated;

        public PrintQueueService(
            IPrintSchedulerFactory printSchedulerFactory,
            ITagDistributorFactory tagDistributorFactory,
            IOrderProcessorService orderProcessorService,
            PrintedTagService printedTagService,
            IStateMachine<PrinterSettingModel> printerSettings)
        {
            _printSchedulerFactory = printSchedulerFactory;
            _tagDistributorFactory = tagDistributorFactory;
            _orderProcessorService = orderProcessorService;
            _printedTagService = printedTagService;
            _printerSettings = printerSettings;
        }

        /// <summary>
        /// After login: reloads the in-progress orders, starts the after-print work, then loads
        /// and starts the queue of each printer that has saved jobs.
        /// </summary>
        public async Task StartAsync()
        {
            await _orderProcessorService.LoadInprogressOrders();
            await _printedTagService.StartAsync();
            foreach (var printer in await _printerSettings.GetStateCollectionAsync())
            {
                await GetPrintManagerAsync(printer.Name, true);
            }
        }

        /// <summary>
        /// Gives the job its tag numbers and adds it to its printer's queue, which starts (with
        /// its saved jobs) on first use.
        /// </summary>
        public async Task QueueAsync(IPrintJob printJob)
        {
            AttachTagDistributor(printJob);
            var printManager = await GetPrintManagerAsync(printJob.PrintModel.Printer, false);
            await printManager.AddToPrintBufferAsync(printJob);
        }

        /// <summary>
        /// Starts again the queues that stopped on a failed job (for example once the server is
        /// back).
        /// </summary>
        public async Task StartPausedQueuesAsync()
        {
            await _lock.WaitAsync();
            try
            {
                foreach (var printManager in _printManagers.Values.Where(m => m.IsPaused))
                {
                    Start(printManager);
                }
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// At logout: each queue saves its progress, stops and is disposed; the after-print work
        /// stops.
        /// </summary>
        public async Task StopAsync()
        {
            await _lock.WaitAsync();
            try
            {
                foreach (var printManager in _printManagers.Values)
                {
                    await printManager.TerminateSchedulerAsync();
                    await printManager.PauseAsync();
                    await _runningQueues[printManager];
                    ((IDisposable)printManager).Dispose();
                }

                _printManagers.Clear();
                _runningQueues.Clear();
                _printedTagService.Stop();
            }
            finally
            {
                _lock.Release();
            }
        }

        public void Dispose()
        {
            Task.Run(StopAsync).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The printer's print manager, created, loaded with its saved jobs and started on first
        /// use; with onlySavedJobs, a printer without saved jobs gets none (null).
        /// </summary>
        private async Task<IPrintManager> GetPrintManagerAsync(string printer, bool onlySavedJobs)
        {
            await _lock.WaitAsync();
            try
            {
                if (_printManagers.TryGetValue(printer, out var printManager))
                {
                    return printManager;
                }

                printManager = _printSchedulerFactory.Create(printer);
                await printManager.LoadJobsFromStateMachineAsync();
                if (onlySavedJobs && printManager.GetPendingJobCount() == 0)
                {
                    ((IDisposable)printManager).Dispose();
                    return null;
                }

                foreach (var printJob in printManager.GetPrintJobCollection())
                {
                    AttachTagDistributor(printJob);
                }

                printManager.PrintManagerError += (s, e) => PrintManagerError?.Invoke(s, e);
                printManager.JobListUpdated += (s, e) => JobListUpdated?.Invoke(s, e);
                _printManagers[printer] = printManager;
                Start(printManager);
                return printManager;
            }
            finally
            {
                _lock.Release();
            }
        }

        /// <summary>
        /// Runs the queue; IsPaused is false while it runs and true once it has stopped.
        /// </summary>
        private void Start(IPrintManager printManager)
        {
            printManager.IsPaused = false;
            _runningQueues[printManager] = Task.Run(async () =>
            {
                await printManager.StartAsync();
                printManager.IsPaused = true;
            });
        }

        /// <summary>
        /// A reprint gets the existing item's tag; a SKU's job gets tag numbers reserved for the
        /// labels it still owes.
        /// </summary>
        private void AttachTagDistributor(IPrintJob printJob)
        {
            var model = printJob.PrintModel;
            if (printJob.TagDistributor == null && !string.IsNullOrEmpty(model.ExistingItemTag))
            {
                printJob.TagDistributor = _tagDistributorFactory.CreateMappedTagDistributor(model.ExistingItemTag);
            }
            else if (printJob.TagDistributor == null && model.SkuSummary != null)
            {
                printJob.TagDistributor = _tagDistributorFactory.CreateOnDemandTagDistributor(model, model.SkuSummary.Id, model.PrintQuantity - model.CurrentPrintQuantity);
            }
        }
    }
}
