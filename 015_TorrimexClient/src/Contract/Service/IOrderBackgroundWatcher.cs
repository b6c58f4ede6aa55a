/*
 * Watches background tasks for groups of orders: a list of order records is registered as one
 * group, incoming system event messages are fed in, and the watcher reports completion or
 * unexpected order messages through two events.
 */
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Service.Order;
using Navigator.SharedKernel.Events;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Contract.Service
{
    public interface IOrderBackgroundWatcher
    {
        event EventHandler<OrderBackgroundTasksCompleteEventArgs> BackgroundTasksComplete;
        event EventHandler<UnexpectedOrderMessageEventArgs> UnexpectedOrderMessage;

        /// <summary>
        /// Watch all background tasks for the list of given orders.
        /// </summary>
        OrderGroupBackgroundRecord WatchOrderBackgroundTasks(List<OrderBackgroundRecord> orders);

        void OnOrderEventMessage(SystemEventMessage message);
        void StartMessageQueueing();
        void StopMessageQueueing();
    }
}
