/*
 * Tracks groups of orders, where each order carries several background tasks, and reports a group
 * complete only after every task of every order has been received. A task counts as received when
 * a GenerateOrderResult message with its id comes through the queue, or when a timer-driven poll
 * finds it in the Complete or Error state. Both routes end in HandleBackgroundTasksComplete, which
 * fires once per group and disposes the group's timer. Messages are queued and drained one run at
 * a time under _queueLock, and this can be paused with StartMessageQueueing and
 * StopMessageQueueing. Messages that match no watched task raise UnexpectedOrderMessage with their
 * order payload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Navigator.SharedKernel.Events;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Dto.BackgroundTasks;

namespace Torrimex.Client.Service.Order
{
    /// <summary>
    /// Holds an OrderProcessor with a success flag and an error message; all three are set only in
    /// the constructor.
    /// </summary>
    public class LoadOrderResult
    {
        public Processors.Orders.OrderProcessor OrderProcessor { get; private set; }
        
        public bool IsSuccess { get; private set; }

        public string ErrorMessage { get; private set; }

        public LoadOrderResult(bool success, Processors.Orders.OrderProcessor orderProcessor, string errorMsg)
        {
            IsSuccess = success;
            ErrorMessage = errorMsg;

            OrderProcessor = orderProcessor;
        }
    }

    public class OrderBackgroundWatcher : IOrderBackgroundWatcher
    {
        #region Events

        public event EventHandler<OrderBackgroundTasksCompleteEventArgs> BackgroundTasksComplete;

        public event EventHandler<UnexpectedOrderMessageEventArgs> UnexpectedOrderMessage;

        #endregion
        private readonly ILogService _logService;
        private readonly IOrderBackgroundWatcherConfig _config;
        private readonly IBackgroundTaskRepo _backgroundTaskRepo;
        private readonly IOrderRepo _orderRepo;

        /// <summary>
        /// While true, no new drain run starts; _isProcessingQueue is set under _queueLock before
        /// each run is scheduled, so at most one is scheduled at a time.
        /// </summary>
        private bool _isQueueing = false;
        private bool _isProcessingQueue = false;
        private readonly object _queueLock = new object();
        
        //Order of these collectioms methods is in order of where they are called in this class
        private BlockingCollection<SystemEventMessage> _queuedMessages = new BlockingCollection<SystemEventMessage>();

        //Collecctions for tracking background tasks
        private List<OrderGroupBackgroundRecord> _awaitingBackgroundTasks = new List<OrderGroupBackgroundRecord>();

        //Collections for polling background tasks
        private ConcurrentDictionary<OrderGroupBackgroundRecord, Timer> _pollingTimers = new ConcurrentDictionary<OrderGroupBackgroundRecord, Timer>();


        public OrderBackgroundWatcher(
            ILogService logService,
            IBackgroundTaskRepo backgroundTaskRepo,
            IOrderRepo orderRepo,
            IOrderBackgroundWatcherConfig config)
        {
            _logService = logService;
            _backgroundTaskRepo = backgroundTaskRepo;
            _orderRepo = orderRepo;
            _config = config;

        }

        public void OnOrderEventMessage(SystemEventMessage message)
        {
            // Only GenerateOrderResult messages are queued; all other event types are ignored.
            if (message.EventType == Navigator.SharedKernel.Enums.SystemEventType.GenerateOrderResult)
            {
                _queuedMessages.Add(message);

                lock (_queueLock)
                {
                    // While queueing is on, the message waits for StopMessageQueueing. A run
                    // already going either takes it in its loop or restarts from its finally
                    // block.
                    if (!_isQueueing && !_isProcessingQueue)
                    {
                        _isProcessingQueue = true;
                        Task.Run(ProcessQueue);
                    }
                }
            }
        }

        public OrderGroupBackgroundRecord WatchOrderBackgroundTasks(List<OrderBackgroundRecord> orders)
        {

            // The log runs before the empty check, so an empty list logs no ids and then returns
            // null without arming a timer.
            _logService.LogMessage($"Watching background tasks for orders {string.Join(", ", orders.Select(x => x.OrderId))}", ErrorLevel.Info);

            if (orders.Any())
            {
                var orderGroup = new OrderGroupBackgroundRecord(orders.ToList());
                lock (_awaitingBackgroundTasks)
                {
                    // The group is added before its timer is created, so a poll that finishes the
                    // group can remove it.
                    _awaitingBackgroundTasks.Add(orderGroup);
                }
                CreateTimer(orderGroup);
                return orderGroup;
            }

            return null;
        }

        public void StartMessageQueueing()
        {
            // Set without the lock. A drain run already in progress ignores this flag and empties
            // the queue.
            _isQueueing = true;
        }

        public void StopMessageQueueing()
        {
            _isQueueing = false;

            //Only call this if not already processing queue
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

        private void HandleBackgroundTasksComplete(OrderGroupBackgroundRecord orderGroup)
        {
            // Only the caller that removes the group raises completion, so it fires once.
            lock (_awaitingBackgroundTasks)
            {
                // A message and a poll can both finish the same group; the later caller finds
                // nothing to remove and returns here.
                if (!_awaitingBackgroundTasks.Remove(orderGroup))
                {
                    return;
                }
            }

            var args = new OrderBackgroundTasksCompleteEventArgs(orderGroup.Orders);
            // The group's own subscriber takes the completion when FireOrderGroupCompleted returns
            // true; otherwise the general event fires.
            bool isHandled = orderGroup.FireOrderGroupCompleted(args);
            if (!isHandled)
            {
                BackgroundTasksComplete?.Invoke(this, args);
            }

            RemoveTimer(orderGroup);
        }

        private async Task ProcessQueue()
        {
            try
            {
                _isProcessingQueue = true;

                // A message added after the last Count check is picked up by the restart in the
                // finally block.
                while (_queuedMessages.Count > 0)
                {
                    if (_queuedMessages.TryTake(out var message))
                    {
                        var handledMessage = false;
                        // Check for background task
                        if (message.BackgroundTaskId != null)
                        {
                            // True whenever the task id belongs to a watched group, even if that
                            // group still has tasks outstanding.
                            handledMessage = await CheckWaitingBackgroundTasks(message);
                        }
                        
                        // Unable to find awaiting order, trigger unhandled event
                        if (!handledMessage)
                        {
                            // Only a message with a non-null payload reaches
                            // UnexpectedOrderMessage; the others are dropped.
                            var orderDto = await message.GetPayload<OrderDetailDto>();

                            if (orderDto != null)
                            {
                                UnexpectedOrderMessage?.Invoke(this, new UnexpectedOrderMessageEventArgs(orderDto));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logService?.LogMessage("Error processing order background task watcher", ErrorLevel.Error, ex);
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

        /// <summary>
        /// Inform waiting background tasks
        /// </summary>
        /// <param name="message"></param>
        private async Task<bool> CheckWaitingBackgroundTasks(SystemEventMessage message)
        {
            // Search groups for order
            List<OrderGroupBackgroundRecord> groups;
            lock (_awaitingBackgroundTasks)
            {
                // Works on a snapshot so the list lock is not held across the awaits below. A
                // group completed in the meantime can still be searched;
                // HandleBackgroundTasksComplete then returns early for it.
                groups = _awaitingBackgroundTasks.ToList();
            }
            foreach (var orderGroup in groups)
            {
                // Stops at the first order, in the first group in list order, that holds this task
                // id.
                var foundOrderBGTask = orderGroup.Orders.FirstOrDefault(x => x.BackgroundTasks.Exists(y => y.BackgroundTaskId == message.BackgroundTaskId.Value));

                if (foundOrderBGTask != null)
                {
                    KickTimer(orderGroup);

                    // Mark as received
                    var bgTaskIndex = foundOrderBGTask.BackgroundTasks.FindIndex(x => x.BackgroundTaskId == message.BackgroundTaskId);
                    // Only the first matching task in that order is marked.
                    foundOrderBGTask.BackgroundTasks[bgTaskIndex].IsReceived = true;

                    //if all bg tasks received for order, set dto
                    if (foundOrderBGTask.BackgroundTasks.All(x => x.IsReceived))
                    {
                        foundOrderBGTask.OrderDto = await message.GetPayload<OrderDetailDto>();
                    }

                    // Check if all orders have received all background tasks
                    if (orderGroup.Orders.All(x => x.BackgroundTasks.All(y => y.IsReceived)))
                    {
                        //Stop any polling occurring
                        HandleBackgroundTasksComplete(orderGroup);
                    }

                    // Returning true keeps the message from being reported as unexpected even
                    // while its group is still waiting.
                    return true;
                }
            }

            return false;
        }

        private void PollBackgroundTasks(OrderGroupBackgroundRecord group)
        {
            Task.Run(async () =>
            {
                // Each outstanding task is polled in turn with an awaited request, so n open tasks
                // make n requests one after another.
                foreach (var order in group.Orders)
                {
                    foreach (var task in order.BackgroundTasks.Where(y => !y.IsReceived))
                    {
                        var request = await RepoExtensions.RequestWithRetryAsync(
                            () => _backgroundTaskRepo.GetBackgroundTaskById(task.BackgroundTaskId),
                            _logService,
                            "Failed to get background task");

                        if (request.IsSuccess)
                        {
                            _logService.LogMessage($"Background task {task.BackgroundTaskId} is now {request.ReturnValue.TaskState}", ErrorLevel.Info);

                            // Complete and Error both count as received. Other states and
                            // unsuccessful requests leave the task open for the next poll.
                            if (request.ReturnValue.TaskState == BackgroundTaskState.Complete
                                || request.ReturnValue.TaskState == BackgroundTaskState.Error)
                            {
                                task.IsReceived = true;
                            }
                        }
                    }

                    // This runs for every order whose tasks are all received, including orders
                    // finished earlier, so each poll of an unfinished group fetches those orders
                    // again. An exception here ends this poll, but the timer still schedules the
                    // next one.
                    if (order.BackgroundTasks.All(x => x.IsReceived))
                    {
                        var orderDto = await _orderRepo.GetOrderById(order.OrderId);
                        if (orderDto != null)
                        {
                            order.OrderDto = orderDto;
                        }
                    }
                }

                // The group can complete here without any message, by the same all-received check
                // that CheckWaitingBackgroundTasks uses.
                if (group.Orders.All(x => x.BackgroundTasks.All(y => y.IsReceived)))
                {
                    HandleBackgroundTasksComplete(group);
                }
            });
        }

        private void CreateTimer(OrderGroupBackgroundRecord group)
        {
            // The period is infinite, so the timer fires once per Change; OnTimerCallback and
            // KickTimer each reschedule it.
            var timer = new Timer(OnTimerCallback, group, _config.InitialPollTimeMs, Timeout.Infinite);
            _pollingTimers[group] = timer;
        }

        private void KickTimer(OrderGroupBackgroundRecord group)
        {
            // For a group with no timer entry, timer stays null and nothing changes.
            _pollingTimers.TryGetValue(group, out var timer);
            try
            {
                // Resets the next poll to the full initial delay. ObjectDisposedException means
                // RemoveTimer disposed the timer after the lookup, and it is ignored.
                timer?.Change(_config.InitialPollTimeMs, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void OnTimerCallback(object obj)
        {

            if (obj is OrderGroupBackgroundRecord group)
            {
                // The poll starts in the background and the timer is rescheduled at once, so if
                // the requests take longer than FastPollTimeMs, the next poll can overlap this
                // one.
                PollBackgroundTasks(group);
                _pollingTimers.TryGetValue(group, out var timer);
                try
                {
                    timer?.Change(_config.FastPollTimeMs, Timeout.Infinite);
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private void RemoveTimer(OrderGroupBackgroundRecord group)
        {
            _pollingTimers.TryRemove(group, out var timer);
            // Stops the timer before disposing it; when the group had no entry, both calls are
            // skipped.
            timer?.Change(Timeout.Infinite, Timeout.Infinite);
            timer?.Dispose();
        }
    }
}
