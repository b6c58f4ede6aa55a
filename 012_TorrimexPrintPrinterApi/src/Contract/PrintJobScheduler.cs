/*
 * Runs one print job at a time by feeding queue slots to a consumer loop. A one-shot timer
 * callback tops up _availablePrintQueueSlots to the printer's MaxQueueSize, counting labels
 * already queued. SchedulePrintJobInternalAsync takes each slot, queues one label and records it
 * in _inFlightLabels under its internal job name. When the printer reports that job,
 * Printer_PrintJobUpdateEvent matches the label, persists and broadcasts it, and advances the
 * printed count. Once the requested quantity has printed, the timer completes the slot collection
 * and the loop ends; printer errors, StopCurrentJob or a server error end it early.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Lite.Extensions;
using Torrimex.Client.Model.Model;
using Torrimex.Print.PrinterApi.EventArgs;
using Torrimex.Print.PrinterApi.Extensions;
using Torrimex.Print.PrinterApi.Implementation;
using Torrimex.Print.PrinterApi.Messenger;
using Torrimex.Print.PrinterApi.Messenger.Messages;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Contract
{
    public class PrintJobScheduler : IPrintJobScheduler, IDisposable
    {
        public int QueueSize { get; set; }
        public event EventHandler<PrintEventArgs> SchedulerError;
        
        private readonly object _printJobMonitorTimerLocker = new object();
        /// <summary>
        /// Milliseconds before the next monitor run; the timer is one-shot and each run re-arms
        /// itself through EnableMonitor.
        /// </summary>
        private int _monitorCheckInterval = 50;
        /// <summary>
        /// Only the number of items matters; the consumer never reads the slot values. A new
        /// collection is created whenever a different job is configured.
        /// </summary>
        private BlockingCollection<int> _availablePrintQueueSlots = new BlockingCollection<int>();
        /// <summary>
        /// Tag number to batch info for labels queued but not yet confirmed; an entry is removed
        /// when its label's update event arrives.
        /// </summary>
        private readonly ConcurrentDictionary<string, TagNumberBatch> _tagNumberBatch
            = new ConcurrentDictionary<string, TagNumberBatch>();

        /// <summary>
        /// Keyed by InternalJobName, this is the only link between a queued label and the printer's
        /// later update event.
        /// </summary>
        private readonly ConcurrentDictionary<string, PrintedLabelInfo> _inFlightLabels
            = new ConcurrentDictionary<string, PrintedLabelInfo>();

        private class PrintedLabelInfo
        {
            public PrintModel ModelSnapshot;
            public string TagNumber;
            public int BatchNumber;
            public Guid OwningJobModelId;
            public long SequenceId;
        }

        private IOrderProcessorService _orderProcessorService;
      
        private IPrintJob _currentPrintJob;
        private Timer _printJobMonitorTimer;

        private long _labelSequence = 0; // strictly increasing
        /// <summary>
        /// Overwritten in ConfigurePrinter with five times the printer's MaxQueueSize.
        /// </summary>
        private int _evictionGap = 50; // prune threshold

        private readonly ITagPrintedPersistedMessageService _tagPrintedPersistedMessageService;
        /// <summary>
        /// Labels sent to the printer but not yet confirmed. It is seeded from printer status at
        /// job setup, incremented after each successful queue, and decremented on each confirmation
        /// for the current job.
        /// </summary>
        private int _queuedJobCount;
        private int _consecutiveStatusErrorCount;
        /// <summary>
        /// Set before any internal cancel so the catch block can report why; null there means
        /// UserCancelled.
        /// </summary>
        private TorrimexPrintJobResult? _currentResult;
        private CancellationTokenSource _cancellationTokenSource;
        private int _totalPrintedCount = 0;
        private DateTime _lastJobStartTime = DateTime.Now;

        public PrintJobScheduler(
            IOrderProcessorService orderProcessorService,
            ITagPrintedPersistedMessageService tagPrintedPersistedMessageService)
        {
            _orderProcessorService = orderProcessorService;
            _tagPrintedPersistedMessageService = tagPrintedPersistedMessageService;
        }

        /// <summary>
        /// The order matters: a fresh token, then the job (which seeds the queued count), then the
        /// printer handlers and printing start, then the monitor that produces the slots the loop
        /// consumes.
        /// </summary>
        public async Task<TorrimexPrintJobResult> SchedulePrintJobAsync(IPrintJob printJob,DateTime runningTime)
        {
            _lastJobStartTime = runningTime;
            _currentResult = null;
            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            await ConfigurePrintJobAsync(printJob);
            ConfigurePrinter();

            EnableMonitor();
            var result = await SchedulePrintJobInternalAsync(_cancellationTokenSource.Token);            
            // Only the error handler is detached here; PrintJobUpdateEvent stays subscribed after
            // this method returns.
            TearDownPrinter();

            return result;
        }

        public void StopCurrentJob()
        {
            // Does nothing when no job has been scheduled yet.
            if(_currentPrintJob == null || _cancellationTokenSource == null) return;
            
            // The reason is stored before cancelling so the loop's catch block returns it.
            _currentResult = TorrimexPrintJobResult.UserCancelled;
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Acts only when given the job currently running. It stops that job, disconnects the
        /// printer and detaches both handlers.
        /// </summary>
        public void RemoveFromSchedule(IPrintJob printJob)
        {
            if (_currentPrintJob == null) return;
            if (_currentPrintJob?.Printer != null && _currentPrintJob == printJob)
            {
                StopCurrentJob();
                _currentPrintJob?.Printer?.Disconnect();
                if (_currentPrintJob.Printer != null)
                {
                    _currentPrintJob.Printer.PrintJobUpdateEvent -= Printer_PrintJobUpdateEvent;
                    _currentPrintJob.Printer.OnPrinterError -= _currentPrinter_OnPrinterError;
                }
            }
        }

        /// <summary>
        /// Returns Success once the requested quantity is printed (the monitor completes adding),
        /// ServerError at once, or the cancel reason.
        /// </summary>
        private async Task<TorrimexPrintJobResult> SchedulePrintJobInternalAsync(CancellationToken cancellationToken)
        {
            // Reset total printed count
            _totalPrintedCount = 0;

            // Handle Item Tag Printing On Receiving - Get PrinterBatchCount at first.
            if (_currentPrintJob.PrintModel.PrintType == PrintModelType.PrintOrderTagAndCreateItem ||
                _currentPrintJob.PrintModel.PrintType == PrintModelType.PrintOrderTag )
            {
                // Takes the inner SKU's id when UseInnerSku is set, otherwise the summary's own
                // id.
                var skuId = _currentPrintJob.PrintModel.UseInnerSku
                    ? _currentPrintJob.PrintModel.SkuSummary?.InnerSku?.Id
                    : ((ReferenceEntityTrackingBase)_currentPrintJob.PrintModel.SkuSummary)?.Id;
                var orderId = _currentPrintJob.PrintModel.OrderId;

                // Runs only when both ids are known and no count is set yet. Numbering then
                // continues after labels already printed for the order line: 3 printed gives 4.
                if (orderId != null && skuId != null && _currentPrintJob.PrintModel.PrintBatchLabelCount == 0)
                {
                    _currentPrintJob.PrintModel.PrintBatchLabelCount =
                        _orderProcessorService.GetOrderLineTagPrintedCount((Guid)orderId, (Guid)skuId) + 1;
                }
            }

            try
            {
                // Blocks until the monitor adds a slot. The loop ends when the monitor completes
                // adding and throws OperationCanceledException once the token is cancelled.
                foreach (var queueSlot in _availablePrintQueueSlots.GetConsumingEnumerable(cancellationToken))
                {

                    // Counts labels still in the printer queue as well as printed ones, so the job
                    // does not print more than it should; the loop then waits for those to print.
                    if (_currentPrintJob.PrintModel.CurrentPrintQuantity + Volatile.Read(ref _queuedJobCount) >=
                        _currentPrintJob.PrintModel.PrintQuantity)
                    {
                        // The slot is dropped, not put back. For example, with quantity 10, 7
                        // printed and 3 queued, nothing more is sent until the monitor completes
                        // adding.
                        continue;
                    }

                    // Captured before queueing so the snapshot and batch record keep the number
                    // this label printed with, before the increment below.
                    var printBatchLabelCount = _currentPrintJob.PrintModel.PrintBatchLabelCount;

                    // Count is zero-based, as it represents the current label in the batch being printed.
                    _currentPrintJob.PrintModel.PrintProperties.SetSubstringValue(printBatchLabelCount.ToString(),
                        "Tag Count");

                    // Results other than Success and ServerError consume the slot without changing
                    // any count, so a later slot sends the same label number again.
                    var printResult = await _currentPrintJob.QueuePrintAsync();
                    if (printResult == TorrimexPrintJobResult.Success)
                    {
                        // Store original TagNumber
                        var tagNumber = _currentPrintJob.PrintModel.PrintProperties.GetSubstringValue("Tag Number");
                        var jobName = _currentPrintJob.PrintModel.PrintProperties.GetSubstringValue("InternalJobName");

                        // The deep copy keeps the model as it was for this label, while the live
                        // model's counters keep moving; the copy is what gets persisted on
                        // confirmation.
                        var modelSnapshot = _currentPrintJob.PrintModel.DeepCopy();
                        modelSnapshot.PrintBatchLabelCount = printBatchLabelCount;

                        // A label without an InternalJobName is not tracked, so no update event
                        // can match it.
                        if (!string.IsNullOrEmpty(jobName))
                        {
                            _inFlightLabels[jobName] = new PrintedLabelInfo
                            {
                                ModelSnapshot = modelSnapshot,
                                TagNumber = tagNumber,
                                BatchNumber = printBatchLabelCount,
                                OwningJobModelId = _currentPrintJob.PrintModel.Id,
                                SequenceId = Interlocked.Increment(ref _labelSequence)
                            };
                        }

                        var batchNumber = printBatchLabelCount;
                        var tagNumberBatch = new TagNumberBatch
                        {
                            TagNumber = tagNumber,
                            BatchNumber = batchNumber,
                            PrintBatchId = _currentPrintJob.PrintModel.Id
                        };
                        // A repeated tag number overwrites the earlier entry.
                        _tagNumberBatch.AddOrUpdate(tagNumber, tagNumberBatch, (k, v) => tagNumberBatch);

                        // The label now occupies printer queue space until its update event
                        // arrives.
                        Interlocked.Increment(ref _queuedJobCount);
                        _currentPrintJob.PrintModel.PrintBatchLabelCount++;
                    }
                    else if (printResult == TorrimexPrintJobResult.ServerError)
                    {
                        // Do not retry operation if order no longer exists in the db.
                        StopMonitor();
                        return printResult;
                    }
                }

                // Reached only after the monitor completes adding, which it does once the printed
                // count reaches the requested quantity.
                StopMonitor();
                return TorrimexPrintJobResult.Success;
            }
            catch (OperationCanceledException)
            {
                StopMonitor();
                return _currentResult ?? TorrimexPrintJobResult.UserCancelled;
            }
        }
        
        /// <summary>
        /// Update events whose internal name is not in flight are ignored. A matched label is
        /// always persisted and broadcast, but progress counters move only if it belongs to the
        /// current job.
        /// </summary>
        public void Printer_PrintJobUpdateEvent(object sender, PrintJobUpdateEventArgs e)
        {
            if (_inFlightLabels.TryRemove(e.InternalJobName, out var label))
            {
                _tagPrintedPersistedMessageService.TryAddPrintedTag(
                    label.ModelSnapshot,
                    label.TagNumber
                    );
                new TagPrintedMessage(label.ModelSnapshot, label.TagNumber).Send();

                _tagNumberBatch.RemoveBy(x => x.Key == label.TagNumber);
                
                if (_currentPrintJob != null && label.OwningJobModelId == _currentPrintJob.PrintModel.Id)
                {
                    var printedCount = _currentPrintJob.PrintModel.IncrementCurrentPrintQuantity();
                    var queueSize = Interlocked.Decrement(ref _queuedJobCount);
                    _currentPrintJob.RaisePrintSentEvent(
                        new PrintProgressArgs(printedCount, queueSize, DateTime.Now - _lastJobStartTime),
                         e.JobName
                    );
                }
                // Drops older in-flight entries whose confirmation never came. For example,
                // sequence 120 with gap 50 removes every entry with an id below 70.
                var threshold = label.SequenceId - _evictionGap;
                if (threshold > 0)
                {
                    foreach (var kv in _inFlightLabels)
                    {
                        if (kv.Value.SequenceId < threshold)
                            _inFlightLabels.TryRemove(kv.Key, out _);
                    }
                }
            }

        }
        private async Task ConfigurePrintJobAsync(IPrintJob printJob)
        {
            // Runs on every call, even for the same job.
            if (printJob == null) throw new ArgumentNullException("Print Job printJob not specified");

            // Seeds the queued count from the printer so labels already queued are counted against
            // the quantity.
            Interlocked.Exchange(ref _queuedJobCount, printJob.Printer.GetPrinterJobStatus().QueuedJobCount);
            // Rescheduling the same job keeps its existing slot collection.
            if (_currentPrintJob == printJob) return;

            _currentPrintJob = printJob;
            _availablePrintQueueSlots = new BlockingCollection<int>();
        }

        private void ConfigurePrinter()
        {   
            // Reconfigure on print job change
            _currentPrintJob.Printer.OnPrinterError -= _currentPrinter_OnPrinterError;
            // Removing before adding keeps a handler from being subscribed twice when the same
            // printer is configured again.
            _currentPrintJob.Printer.OnPrinterError += _currentPrinter_OnPrinterError;
            _currentPrintJob.Printer.PrintJobUpdateEvent -= Printer_PrintJobUpdateEvent;
            _currentPrintJob.Printer.PrintJobUpdateEvent += Printer_PrintJobUpdateEvent;
            // For example, a MaxQueueSize of 10 gives a gap of 50.
            _evictionGap = _currentPrintJob.Printer.MaxQueueSize * 5;
            _currentPrintJob.Printer.StartPrinting();
        }

        private void TearDownPrinter()
        {
            _currentPrintJob.Printer.OnPrinterError -= _currentPrinter_OnPrinterError;
            _currentPrintJob.Printer.Disconnect();
        }

        /// <summary>
        /// Sets PrinterError before cancelling so the loop returns that reason, then forwards the
        /// error to SchedulerError subscribers.
        /// </summary>
        private void _currentPrinter_OnPrinterError(object sender, PrintEventArgs e)
        {
            _currentPrintJob.Printer.Disconnect();
            _currentResult = TorrimexPrintJobResult.PrinterError;
            _cancellationTokenSource.Cancel();
            SchedulerError?.Invoke(this, e);
        }

        private void EnableMonitor()
        {
            // The lock serializes re-arming against StopMonitor. The timer is created on first use
            // and re-armed afterwards, always as a one-shot.
            lock (_printJobMonitorTimerLocker)
            {
                if (_printJobMonitorTimer == null)
                    _printJobMonitorTimer = new Timer(OnPrintJobMonitorTimerElapsed, null, _monitorCheckInterval,
                        Timeout.Infinite);
                else
                    _printJobMonitorTimer.Change(_monitorCheckInterval, Timeout.Infinite);
            }
        }

        private void StopMonitor()
        {   
            // The timer is disposed and the field set to null even if disposal throws, so the next
            // EnableMonitor builds a fresh timer.
            lock (_printJobMonitorTimerLocker)
            {
                try
                {
                    _printJobMonitorTimer?.Change(
                        dueTime: Timeout.Infinite,
                        period: Timeout.Infinite
                    );

                    _printJobMonitorTimer?.Dispose();
                    _printJobMonitorTimer = null;
                }
                catch (Exception)
                {
                    _printJobMonitorTimer = null;
                }
            }
        }

        /// <summary>
        /// Guards against a potentially broken printer connection or when printer has enabled fixed credentials in printer registry.
        /// </summary>
        private bool GuardAgainstNullStatus(IPrinterJobStatus status)
        {
            // Each null status raises a counter until it reaches MaxCommsRetryCount, and the next
            // null after that cancels with PrinterError. With a maximum of 3, the fourth
            // consecutive null cancels, and any non-null status resets the count.
            if (status == null)
            {
                if (_consecutiveStatusErrorCount >= _currentPrintJob.Printer.MaxCommsRetryCount)
                {
                    _currentPrintJob.Printer.Disconnect();
                    _currentResult = TorrimexPrintJobResult.PrinterError;
                    _cancellationTokenSource.Cancel();
                    return false;
                }

                _consecutiveStatusErrorCount++;
                EnableMonitor();
                return false;
            }

            // Successful call, reset counter if greater than 0
            _consecutiveStatusErrorCount = 0;
            
            return true;
        }

        /// <summary>
        /// Halts monitoring if queue is at capacity or print job complete.
        /// Avoids over-allocation due to async timer.
        /// </summary>
        private bool GuardAgainstOverAllocatedQueue()
        {
            // Adds slots waiting in the collection, labels printed and labels queued. For example,
            // quantity 10 with 2 waiting, 5 printed and 3 queued totals 10, so no slots are added
            // and the monitor just re-arms.
            var totalSpaceAllocated =
                _availablePrintQueueSlots.Count +
                _currentPrintJob.PrintModel.CurrentPrintQuantity +
                // After label is sent to printer, card has been removed from the iterator
                // removing from available slot count - but is still in the printer queue.
                // What we should also count in the space we have so far allocated.
                Volatile.Read(ref _queuedJobCount);

            if (totalSpaceAllocated >= _currentPrintJob.PrintModel.PrintQuantity)
            {
                EnableMonitor();
                return false;
            }

            return true;
        }

        protected virtual void OnPrintJobMonitorTimerElapsed(object state)
        {
            if (_currentPrintJob.Printer == null) { EnableMonitor(); return;
            }
            // Free printer capacity plus one. For example, MaxQueueSize 5 with 3 queued and none
            // waiting gives 3 slots.
            var queueSlotsToFill =
                _currentPrintJob.Printer.MaxQueueSize - (Volatile.Read(ref _queuedJobCount) + _availablePrintQueueSlots.Count)
                +1;

            // Completion is decided here: completing adding ends the consumer loop, which then
            // returns Success.
            if (_currentPrintJob.PrintModel.CurrentPrintQuantity >= _currentPrintJob.PrintModel.PrintQuantity)
            {
                _availablePrintQueueSlots.CompleteAdding();
                StopMonitor();
                _currentPrintJob.Printer.Disconnect();
                return;
            }

            if (!GuardAgainstOverAllocatedQueue()) return;
            while (queueSlotsToFill > 0 && !_availablePrintQueueSlots.IsAddingCompleted &&
                   !_cancellationTokenSource.IsCancellationRequested)
            {
                // Adds values counting down to 1. It stops early if adding is completed or
                // cancellation is requested.
                _availablePrintQueueSlots.Add(queueSlotsToFill--);
            }

            // Re-arms for the next check; this run is the only place that ever completes the
            // collection.
            EnableMonitor();
        }

        public void Dispose()
        {
            // After disposal, in-flight entries are cleared, so later printer confirmations no
            // longer match any label.
            StopMonitor();
            if (_currentPrintJob?.Printer != null)
            {
                _currentPrintJob.Printer.PrintJobUpdateEvent -= Printer_PrintJobUpdateEvent;
                _currentPrintJob.Printer.OnPrinterError -= _currentPrinter_OnPrinterError;
            }
            _inFlightLabels.Clear();

        }

    }
}
