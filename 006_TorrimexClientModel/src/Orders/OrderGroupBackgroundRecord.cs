/*
 * Tracks background tasks for a group of orders. Each order record wraps its task ids as records
 * with a received flag. The group raises BackgroundTaskComplete only when FireOrderGroupCompleted
 * is called, and it forwards the args it is given. Setting IsReceived and deciding when to fire
 * are left to callers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Model.Orders
{
    public class OrderGroupBackgroundRecord
    {
        public List<OrderBackgroundRecord> Orders { get; set; }

        public event EventHandler<OrderBackgroundTasksCompleteEventArgs> BackgroundTaskComplete;

        public OrderGroupBackgroundRecord(List<OrderBackgroundRecord> orders)
        {
            Orders = orders;
        }

        /// <summary>
        /// Returns whether a handler was subscribed, so false means nobody was notified; the args
        /// pass through unchanged.
        /// </summary>
        public bool FireOrderGroupCompleted(OrderBackgroundTasksCompleteEventArgs args)
        {
            if (BackgroundTaskComplete != null)
            {
                BackgroundTaskComplete?.Invoke(this, args);
                return true;
            }

            return false;
        }
    }

    public class OrderBackgroundRecord
    {
        public Guid OrderId { get; private set; }
        public string OrderNumber { get; set; }
        public OrderDetailDto OrderDto { get; set; }
        public List<BackgroundTaskRecord> BackgroundTasks { get; set; }

        public OrderBackgroundRecord(Guid orderId, List<Guid> backgroundTaskIds)
        {
            OrderId = orderId;
            // Each id becomes its own record with IsReceived false, so duplicate ids give
            // duplicate records; a null list makes Select throw.
            BackgroundTasks = backgroundTaskIds.Select(x => new BackgroundTaskRecord(x)).ToList();
        }
    }

    public class BackgroundTaskRecord
    {
        public Guid BackgroundTaskId { get; private set; }
        public bool IsReceived { get; set; }

        public BackgroundTaskRecord(Guid bgTaskId)
        {
            BackgroundTaskId = bgTaskId;
        }
    }

    public class OrderBackgroundTasksCompleteEventArgs : EventArgs
    {
        public List<OrderBackgroundRecord> Orders { get; private set; }

        public OrderBackgroundTasksCompleteEventArgs(List<OrderBackgroundRecord> orders)
        {
            this.Orders = orders;
        }

    }
}
