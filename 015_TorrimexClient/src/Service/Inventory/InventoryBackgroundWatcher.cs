/*
 * Tracks inventory background tasks until each one finishes, through two routes that race each
 * other: a broadcast completion message matched by task id, or a one-shot timer that polls the
 * task's state through the repository. WatchBackgroundTask stores a record and arms its timer.
 * Incoming messages go into a queue, and one ProcessQueue run at a time drains it, guarded by
 * _queueLock and _isProcessingQueue. Both routes end in HandleBackgroundTasksComplete, which
 * raises completion once per record and disposes that record's timer. Messages that match no
 * watched task raise BackgroundTasksComplete with a record built from their payload.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Inventory;
using Torrimex.Client.Model.Enums;
using Torrimex.Common;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Events;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Torrimex.Client.Service.Inventory
{
    public class InventoryBackgroundWatcher : IInventoryBackgroundWatcher
    {
        private readonly ILogService _logService;
        private readonly IInventoryBackgroundWatcherConfig _config;
        private readonly IBackgroundTaskRepo _backgroundTaskRepo;
        private readonly IInventoryRepo _inventoryRepo;
        /// <summary>
        /// While true, no new drain run starts, so messages collect in _queuedMessages until
        /// StopMessageQueueing clears it.
        /// </summary>
        private bool _isQueueing;
        /// <summary>
        /// Set under _queueLock before a drain run is scheduled and cleared in that run's finally
        /// block, so at most one run is scheduled at a time.
        /// </summary>
        private bool _isProcessingQueue;
        private readonly object _queueLock = new object();

        public event EventHandler<InventoryBackgroundTasksCompleteEventArgs> BackgroundTasksComplete;

        /// <summary>
        /// Only TryTake and Count are used on this collection, so a drain run never blocks waiting
        /// for input.
        /// </summary>
        private BlockingCollection<SystemEventMessage> _queuedMessages = new BlockingCollection<SystemEventMessage>();
        /// <summary>
        /// Plain list touched by callers, the queue task and timer callbacks; every access locks
        /// on the list itself.
        /// </summary>
        private List<InventoryBackgroundTaskRecord> _awaitingBackgroundTasks = new List<InventoryBackgroundTaskRecord>();
        /// <summary>
        /// One timer per watched record; RemoveTimer takes the entry out and disposes the timer
        /// when the record completes.
        /// </summary>
        private ConcurrentDictionary<InventoryBackgroundTaskRecord, Timer> _pollingTimers = new ConcurrentDictionary<InventoryBackgroundTaskRecord, Timer>();

        public InventoryBackgroundWatcher(ILogService logService, IBackgroundTaskRepo backgroundTaskRepo, IInventoryRepo inventoryRepo, IInventoryBackgroundWatcherConfig config)
        {
            _logService = logService;
            _backgroundTaskRepo = backgroundTaskRepo;
            _inventoryRepo = inventoryRepo;
            _config = config;
        }

        public void OnSystemEventMessage(SystemEventMessage message)
        {
            // Other event types are ignored. The message is queued before the flags are checked,
            // so either a run started here or one already running will see it.
            if (message.EventType == SystemEventType.BROADCAST_BACKGROUND_TASK_INVENTORY_COMPLETE)
            {
                _queuedMessages.Add(message);

                lock (_queueLock)
                {
                    // While queueing is on, the message waits for StopMessageQueueing. If a run is
                    // already going, it takes the message in its loop or restarts itself from its
                    // finally block.
                    if (!_isQueueing && !_isProcessingQueue)
                    {
                        _isProcessingQueue = true;
                        Task.Run(ProcessQueue);
                    }
                }
            }
        }

        public InventoryBackgroundTaskRecord WatchBackgroundTask(Guid inventoryId, Guid bgTaskId)
        {
            _logService.LogMessage($"Watching background tasks for inventory {inventoryId}");

            var record = new InventoryBackgroundTaskRecord(inventoryId, bgTaskId);

            lock (_awaitingBackgroundTasks)
            {
                _awaitingBackgroundTasks.Add(record);
            }
            // The timer is armed only after the record is in the list, so a poll that finds the
            // task done can remove the record.
            CreateTimer(record);

            return record;
        }

        public void StartMessageQueueing()
        {
            // Set without the lock. A drain run already in progress keeps going until the queue is
            // empty, because its loop never reads this flag.
            _isQueueing = true;
        }

        public void StopMessageQueueing()
        {
            _isQueueing = false;

            lock (_queueLock)
            {
                // Starts a drain even when the queue is empty; that run then exits at once.
                if (!_isProcessingQueue)
                {
                    _isProcessingQueue = true;
                    Task.Run(ProcessQueue);
                }
            }
        }


        private void HandleBackgroundTasksComplete(InventoryBackgroundTaskRecord record)
        {
            // Only the caller that removes the record raises completion, so it fires once.
            lock (_awaitingBackgroundTasks)
            {
                // A timer poll and a queued message can both reach here for the same record; the
                // later caller finds nothing to remove and leaves the events and timer alone.
                if (!_awaitingBackgroundTasks.Remove(record))
                {
                    return;
                }
            }

            var args = new InventoryBackgroundTasksCompleteEventArgs(record);

            // A record with a subscriber reports through the record; the general event fires only
            // when the record has none.
            bool completionHandled = record.FireBackgroundTaskComplete(args);

            if(!completionHandled)
            {
                BackgroundTasksComplete?.Invoke(this, args);
            }
            

            // Stopping the timer means a finished task is not polled
            // again.
            RemoveTimer(record);
        }

        private async Task ProcessQueue()
        {
            try
            {
                _isProcessingQueue = true;

                // A message added after the last Count check sees _isProcessingQueue still true,
                // so the restart in the finally block picks it up.
                while (_queuedMessages.Count > 0)
                {
                    bool processed = false;

                    if (_queuedMessages.TryTake(out var message))
                    {
                        if (message.BackgroundTaskId.HasValue)
                        {
                            // True only when the task id matches a watched record, which that call
                            // then completes.
                            processed = await CheckWaitingBackgroundTasks(message);
                        }

                        if (!processed)
                        {
                            //background task wasn't awaited
                            var inventory = await message.GetPayload<InventoryDetailDto>();

                            if (inventory != null)
                            {
                                // An unwatched completion gets a fresh record keyed by the
                                // payload's inventory id. This record is not in the awaiting list
                                // and has no timer, and it goes straight to the general event.
                                var record = new InventoryBackgroundTaskRecord(inventory.Id, Guid.Empty);
                                record.InventoryDetailDto = inventory;

                                BackgroundTasksComplete?.Invoke(this, new InventoryBackgroundTasksCompleteEventArgs(record));
                            }
                        }
                    }
                }
            }
            catch(Exception e)
            {
                // An exception ends the loop; any messages left are handled by the restart in the
                // finally block.
                _logService?.LogMessage("Error processing inventory background task watcher", ErrorLevel.Error, e);
            }
            finally
            {
                lock (_queueLock)
                {
                    _isProcessingQueue = false;
                    // The restart covers messages that arrived after the loop's last check or that
                    // an exception left behind, unless queueing was switched on in the meantime.
                    if (!_isQueueing && _queuedMessages.Count > 0)
                    {
                        _isProcessingQueue = true;
                        Task.Run(ProcessQueue);
                    }
                }
            }
        }

        private async Task<bool> CheckWaitingBackgroundTasks(SystemEventMessage message)
        {
            InventoryBackgroundTaskRecord record;
            lock (_awaitingBackgroundTasks)
            {
                // The caller checked HasValue, so Value is present. The lock covers only this
                // search, not the payload await below.
                record = _awaitingBackgroundTasks.FirstOrDefault(x => x.BackgroundTaskId == message.BackgroundTaskId.Value);
            }

            if (record != null)
            {
                // Pushes the record's next poll back by the full initial delay; e.g. with
                // InitialPollTimeMs 5000, a poll due in 1 s moves to 5 s from now.
                KickTimer(record);

                record.InventoryDetailDto = await message.GetPayload<InventoryDetailDto>(); 
                HandleBackgroundTasksComplete(record);
                return true;
            }

            return false;
        }

        private void PollBackgroundTasks(InventoryBackgroundTaskRecord record)
        {
            // Runs on the thread pool, so the timer callback returns at once and reschedules
            // without waiting for this request.
            Task.Run(async () =>
            {
                var result = await RepoExtensions.RequestWithRetryAsync(() => _backgroundTaskRepo.GetBackgroundTaskById(record.BackgroundTaskId), _logService, "Failed to get background task");

                if (result.IsSuccess)
                {
                    _logService.LogMessage($"Background task {record.BackgroundTaskId} is now {result.ReturnValue.TaskState}", ErrorLevel.Critical);

                    // Completed and Failed both end the watch. Any other state, or an unsuccessful
                    // request, leaves the record waiting for the next poll.
                    if(result.ReturnValue.TaskState == Model.Enums.BackgroundTaskState.Completed || result.ReturnValue.TaskState == Model.Enums.BackgroundTaskState.Failed)
                    {
                        try
                        {
                            //load inventory
                            var inventory = await _inventoryRepo.GetInventory(record.InventoryId);

                            if(inventory != null)
                            {
                                record.InventoryDetailDto = inventory;
                            }
                        }
                        catch(Exception e)
                        {
                            // A failed inventory load is only logged, and completion still goes
                            // ahead with whatever InventoryDetailDto the record already holds.
                            _logService.LogMessage($"Error GetInventory {record.InventoryId} in InventoryBackgroundWatcher", ErrorLevel.Critical, e);
                        }

                        //process completion
                        HandleBackgroundTasksComplete(record);                        
                    }
                }
            });
        }

        private void CreateTimer(InventoryBackgroundTaskRecord record)
        {
            // The period is infinite, so the timer fires once per Change; OnTimerCallback and
            // KickTimer each reschedule it.
            var timer = new Timer(OnTimerCallback, record, _config.InitialPollTimeMs, Timeout.Infinite);

            _pollingTimers[record] = timer;
        }

        private void KickTimer(InventoryBackgroundTaskRecord record)
        {
            if (_pollingTimers.TryGetValue(record, out var timer))
            {
                try
                {
                    // Change throws ObjectDisposedException if RemoveTimer disposed the timer
                    // after the lookup; that case is ignored because the record is already done.
                    timer?.Change(_config.InitialPollTimeMs, Timeout.Infinite); //run timer again
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void OnTimerCallback(object obj)
        {
            if(obj is InventoryBackgroundTaskRecord record)
            {
                PollBackgroundTasks(record);

                if (_pollingTimers.TryGetValue(record, out Timer timer))
                {
                    try
                    {
                        // After the first poll, the timer fires every FastPollTimeMs; e.g. initial
                        // 5000 and fast 1000 give polls near 5 s, 6 s and 7 s after watching
                        // starts.
                        timer?.Change(_config.FastPollTimeMs, Timeout.Infinite); //after the first time, poll at faster interval
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }                
        }

        private void RemoveTimer(InventoryBackgroundTaskRecord record)
        {
            _pollingTimers.TryRemove(record, out var timer);

            // Stops the timer before disposing it. When the record had no entry, timer is null and
            // both calls are skipped.
            timer?.Change(-1, -1);
            timer?.Dispose();
        }
    }
}
