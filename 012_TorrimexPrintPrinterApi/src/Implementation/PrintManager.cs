/*
 * Keeps a buffer of print jobs for one printer, saves each job's model to a state file named after
 * that printer, and runs a loop that hands pending jobs one at a time to the job scheduler. Jobs
 * come in through AddToPrintBufferAsync, or LoadJobsFromStateMachineAsync when rebuilding from
 * saved state. StartAsync then runs the loop until PauseAsync cancels its token. On each pass the
 * loop resolves a printer for any job that has none, schedules the job, and removes finished jobs
 * from the buffer, the saved state and the scheduler. A failure raises PrintManagerError and
 * pauses the manager.
 */
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Messenger;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;
using Torrimex.Printer.State.Contract;
using Torrimex.Printer.State.Implementation;
using Navigator.SharedKernel.GlobalHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintManager : IPrintManager, IDisposable
    {
        #region IPrintManager Implementation  
        /// <summary>
        /// Lock object used only by the IsPaused setter.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Pending jobs in the order they were added; each entry pairs a job with the time it was
        /// first scheduled.
        /// </summary>
        private readonly IList<ScheduledPrintJob> _jobList = new List<ScheduledPrintJob>();

        /// <summary>
        /// The job the loop is working on now; SaveCurrentPrintJobAsync saves its printed count.
        /// </summary>
        private IPrintJob _currentJob;
        private readonly IPrinterFactory _printerFactory;
        private readonly IPrintJobFactory _printJobFactory;
        private readonly IPrintJobScheduler _printScheduler;
        private readonly IStateMachine<PrintModel> _stateMachine;
        /// <summary>
        /// A new source is created by each StartAsync; PauseAsync and Dispose cancel it to end the
        /// loop.
        /// </summary>
        private CancellationTokenSource _schedulerCancelTokenSource;
        /// <summary>
        /// 0 when no loop runs and 1 while StartAsync runs one. It is changed only through
        /// Interlocked, so two concurrent StartAsync calls cannot both start a loop.
        /// </summary>
        private int _schedulerRunning;
        private ILocalConfigService _localConfigService;
        private IOrderProcessorService _orderProcessorService;

        private bool _isPaused;
        public bool IsPaused
        {
            get => _isPaused;
            set
            {
                lock (_locker)
                {
                    _isPaused = value;
                }
            }
        }

        public string PrinterName { get; private set; }

        public string PrintStatus => IsPaused ? "Paused" : "Printing";

        public event EventHandler<PrinterException> PrintManagerError;

        public event EventHandler<JobListUpdatedEventArgs> JobListUpdated;

        public PrintManager(
            string printerName,
            IPrinterFactory printerFactory,
            IPrintJobFactory printJobFactory,
            IPrintJobScheduler printScheduler,
            ILocalConfigService localConfigService,
            IOrderProcessorService orderProcessorService)
        {
            _printJobFactory = printJobFactory;
            _printScheduler = printScheduler;
            PrinterName = printerName;
            _printerFactory = printerFactory;
            _localConfigService = localConfigService;
            // The state file name comes from the printer name, e.g. "P1" gives "P1.json", so each
            // manager saves only its own jobs.
            _stateMachine = new StateMachine<PrintModel>($"{PrinterName}.json", false);
            this._orderProcessorService = orderProcessorService;
            // Scheduler errors pause this manager; Dispose removes this handler.
            _printScheduler.SchedulerError += _printScheduler_SchedulerError;
            IsPaused = true;
        }

        /// <summary>
        /// The model is saved before the job is buffered, so if saving throws, the job is not
        /// added. Listeners then get the new pending count.
        /// </summary>
        public async Task AddToPrintBufferAsync(IPrintJob printJob)
        {
            await _stateMachine.AddStateEntryAsync(printJob.PrintModel);
            _jobList.Add(new ScheduledPrintJob(printJob));
            JobListUpdated?.Invoke(this, new JobListUpdatedEventArgs(GetPendingJobCount()));
        }

        public int GetPendingJobCount()
        {
            return _jobList.Count;
        }

        public IList<IPrintJob> GetPrintJobCollection()
        {
            return _jobList.Select(t => t.PrintJob).ToList();
        }

        /// <summary>
        /// Rebuilds the buffer from saved models, for example after a restart. A model the factory
        /// turns into null is skipped but stays in the state file. Each call adds to the jobs
        /// already buffered.
        /// </summary>
        public async Task LoadJobsFromStateMachineAsync()
        {
            IList<PrintModel> states = await _stateMachine.GetStateCollectionAsync();
            foreach (PrintModel state in states)
            {
                IPrintJob job = _printJobFactory.Create(state);
                if (job != null)
                {
                    // Restored jobs get a reference back to this manager; AddToPrintBufferAsync
                    // does not set one.
                    job.PrintManager = this;
                    _jobList.Add(new ScheduledPrintJob(job));
                }
            }
            JobListUpdated?.Invoke(this, new JobListUpdatedEventArgs(GetPendingJobCount()));
        }

        /// <summary>
        /// Cancels the loop token, stops the scheduler's running job, then saves the current job's
        /// printed count so the next run continues from that count.
        /// </summary>
        public async Task PauseAsync()
        {
            _schedulerCancelTokenSource?.Cancel(true);
            _printScheduler.StopCurrentJob();
            await SaveCurrentPrintJobAsync();
        }

        public async Task StartAsync()
        {
            // Atomically swaps 0 for 1. If the old value was 1, a loop is already running and this
            // call returns at once.
            if (Interlocked.CompareExchange(ref _schedulerRunning, 1, 0) != 0)
            {
                return;
            }
            try
            {
                _schedulerCancelTokenSource = new CancellationTokenSource();
                _schedulerCancelTokenSource.Token.ThrowIfCancellationRequested();
                // Awaits the loop, so StartAsync completes only after the loop ends.
                await RunSchedulerAsync(_schedulerCancelTokenSource.Token);
            }
            catch (OperationCanceledException) { }
            catch (Exception)
            {
                // Cancellation ends quietly; any other exception is reported as an unknown error
                // and is not rethrown.
                PrintManagerError?.Invoke(this, new PrinterException()
                {
                    ExceptionType = PrintAppErrorType.Unknown_Error_Occured
                });
            }
            finally
            {
                // Resets the flag on every exit path so a later StartAsync can start a new loop.
                Interlocked.Exchange(ref _schedulerRunning, 0);
            }
        }

        public async Task SaveCurrentPrintJobAsync()
        {
            if (_currentJob == null) return;
            // Changes only CurrentPrintQuantity of the saved entry whose Id matches the current
            // job; its other stored fields stay as they were.
            await _stateMachine.UpdateStateEntryAsync(x => x.Id == _currentJob.PrintModel.Id, p => p.CurrentPrintQuantity, _currentJob.PrintModel.CurrentPrintQuantity);
        }

        public async Task TerminateSchedulerAsync()
        {
            // Saves progress only while not paused, because PauseAsync already saved it when
            // pausing.
            if (!IsPaused)
            {
                await SaveCurrentPrintJobAsync();
            }
        }

        /// <summary>
        /// Cancels the job on its printer, sends any order items still pending, and removes the job
        /// from the scheduler. Returns false if the job is not in the buffer, and true after
        /// removing it from the saved state and the buffer. The job is disposed either way.
        /// </summary>
        public async Task<bool> TryRemoveFromPrintBufferAsync(IPrintJob printJob)
        {
            printJob?.Printer?.CancelCurrentJob();
            bool res = await _orderProcessorService.HasPendingOrderItemsToProcess(printJob.PrintModel);
            if(res)
            {
                // A deep copy gives the message a model of its own, apart from the job disposed
                // below.
                var message = new OrderItemProcessMessage(printJob.PrintModel.DeepCopy());
                message.Send();
            }
            

            _printScheduler.RemoveFromSchedule(printJob);
            if (!_jobList.Any(x => x.PrintJob == printJob))
            {
                printJob.Dispose();
                return false;
            }
            printJob.ClosePrintTemplate();
            await _stateMachine.RemoveStateEntryAsync(x => x.Id == printJob.PrintModel.Id);
            // Removes the first wrapper that holds this job.
            _jobList.Remove(_jobList.First(x => x.PrintJob == printJob));
            JobListUpdated?.Invoke(this, new JobListUpdatedEventArgs(GetPendingJobCount()));
            printJob.Dispose();
            return true;
        }

        #endregion

        #region Private implementation

        /// <summary>
        /// Makes repeated passes over a snapshot of the buffer until the token is cancelled. With
        /// an empty buffer it waits 100 ms per pass instead of looping without pause.
        /// </summary>
        private async Task RunSchedulerAsync(CancellationToken cancelToken)
        {
            try
            {
                while (!cancelToken.IsCancellationRequested)
                {
                    if (_jobList.Count == 0)
                    {
                        await Task.Delay(100);
                    }

                    // Loops over a copy because TryRemoveFromPrintBufferAsync removes entries from
                    // _jobList during the pass.
                    foreach (var schPrintJob in _jobList.ToList())
                    {
                        _currentJob = schPrintJob.PrintJob;
                        // Only a job with copies left is scheduled: 3 of 5 printed goes to the
                        // scheduler, while 5 of 5 goes to the removal branch below.
                        if (_currentJob.PrintModel.CurrentPrintQuantity < _currentJob.PrintModel.PrintQuantity)
                        {
                            if (schPrintJob.PrintJob.Printer == null)
                            {
                                // The printer is resolved on first scheduling, from the model's
                                // Printer value.
                                var printer = await _printerFactory.ResolveAsync(schPrintJob.PrintJob.PrintModel.Printer);
                                if (printer != null)
                                {
                                    await schPrintJob.PrintJob.InitializeAsync(printer);
                                }
                                else
                                {
                                    PrintManagerError?.Invoke(this, new PrinterException()
                                    {
                                        ExceptionType = PrintAppErrorType.Could_Not_Create_Printer
                                    });
                                    // With no printer, the manager pauses and drops the rest of
                                    // the pass; the cancelled token then ends the outer loop.
                                    await PauseAsync();
                                    break;
                                }
                            }

                            // A job keeps the start time of its first attempt, so later attempts
                            // pass the stored time rather than the current time.
                            TorrimexPrintJobResult result = await _printScheduler.SchedulePrintJobAsync(schPrintJob.PrintJob, schPrintJob.StartTime ?? DateTime.Now);
                            schPrintJob.StartTime ??= DateTime.Now;

                            if (result == TorrimexPrintJobResult.Success)
                            {
                                schPrintJob.PrintJob.ClosePrintTemplate();
                                await TryRemoveFromPrintBufferAsync(schPrintJob.PrintJob);
                            }
                            else
                            {
                                // Only ServerError raises an event, but every result other than
                                // Success pauses the manager.
                                if (result == TorrimexPrintJobResult.ServerError)
                                {
                                    PrintManagerError?.Invoke(this, new PrinterException()
                                    {
                                        ExceptionType = PrintAppErrorType.Could_not_connect_to_server
                                    });
                                }
                                await PauseAsync();
                            }
                            // PauseAsync has cancelled the token after a failure, so the loop
                            // stops here instead of going on to the next job.
                            if (cancelToken.IsCancellationRequested)
                            {
                                return;
                            }
                        }
                        else
                        {
                            // A job already at its quantity, such as a finished job restored from
                            // state, is closed and removed without printing.
                            schPrintJob.PrintJob.ClosePrintTemplate();
                            await TryRemoveFromPrintBufferAsync(schPrintJob.PrintJob);
                        }

                        // Only order-tag jobs wait the configured delay before the next job in the
                        // pass.
                        if (schPrintJob.PrintJob.PrintModel.PrintType == PrintModelType.PrintOrderTagAndCreateItem)
                        {
                            await Task.Delay(_localConfigService.DelayBetweenScheduledJobsMs);
                        }
                    }
                }
            }
            catch (OperationCanceledException) { }
        }

        /// <summary>
        /// Declared async void to match the event delegate, so the scheduler does not await it. It
        /// pauses first, so the loop is already cancelled when listeners are told of the error.
        /// </summary>
        private async void _printScheduler_SchedulerError(object sender, PrintEventArgs e)
        {
            await PauseAsync();
            PrintManagerError?.Invoke(this, new PrinterException()
            {
                ExceptionType = PrintAppErrorType.Unknown_Error_Occured
            });
        }

        public void Dispose()
        {
            // Detaches from the scheduler before cancelling the loop and disposing the scheduler,
            // if the scheduler is disposable.
            _printScheduler.SchedulerError -= _printScheduler_SchedulerError;
            _schedulerCancelTokenSource?.Cancel();
            _schedulerCancelTokenSource?.Dispose();
            (_printScheduler as IDisposable)?.Dispose();
        }

        /// <summary>
        /// Pairs a job with the time it was first handed to the scheduler; StartTime stays null
        /// until then.
        /// </summary>
        private class ScheduledPrintJob
        {
            public IPrintJob PrintJob { get; }

            public DateTime? StartTime { get; set; }

            public ScheduledPrintJob(IPrintJob printJob)
            {
                PrintJob = printJob;
            }
        }
        #endregion
    }

}
