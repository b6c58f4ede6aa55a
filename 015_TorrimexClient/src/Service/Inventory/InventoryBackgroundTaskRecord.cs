/*
 * Links an inventory id to the id of the background task working on it, and lets interested code
 * subscribe to that task finishing. Whoever learns of the completion calls
 * FireBackgroundTaskComplete with event args that carry a record. The returned bool tells that
 * caller whether anyone was listening, so it can fall back to its own event when no one was.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;
using Navigator.SharedKernel.Events;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Extensions;
using Torrimex.Client.Model.Orders;
using Torrimex.Client.Model.Dto.Inventory;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Dto.BackgroundTasks;

namespace Torrimex.Client.Service.Inventory
{
    public class InventoryBackgroundTaskRecord
    {
        #region Events

        public event EventHandler<InventoryBackgroundTasksCompleteEventArgs> BackgroundTaskComplete;

        #endregion

        #region Properties
        public Guid InventoryId { get; private set; }

        public Guid BackgroundTaskId { get; private set; }

        /// <summary>
        /// The only property settable from outside; the two ids are fixed at construction.
        /// </summary>
        public InventoryDetailDto InventoryDetailDto { get; set; }
        #endregion

        /// <summary>
        /// Standard constructor
        /// </summary>
        /// <param name="inventoryId"></param>
        /// <param name="bgTaskId"></param>
        public InventoryBackgroundTaskRecord(Guid inventoryId, Guid bgTaskId)
        {
            InventoryId = inventoryId;
            BackgroundTaskId = bgTaskId;
        }

        /// <summary>
        /// Returns true when a subscriber exists, so the caller can skip its own fallback event.
        /// </summary>
        public bool FireBackgroundTaskComplete(InventoryBackgroundTasksCompleteEventArgs args)
        {
            // Subscribers are checked for first so the return value can report whether anyone
            // received the event. With no subscribers nothing is invoked and false comes back.
            if (BackgroundTaskComplete != null)
            {
                BackgroundTaskComplete?.Invoke(this, args);
                return true;
            }
            return false;
        }

    }

    /// <summary>
    /// The record passed in is chosen by whoever fires the event, so handlers read the ids and any
    /// InventoryDetailDto from it.
    /// </summary>
    public class InventoryBackgroundTasksCompleteEventArgs : System.EventArgs
    {
        public InventoryBackgroundTaskRecord Inventory { get; private set; }

        public InventoryBackgroundTasksCompleteEventArgs(InventoryBackgroundTaskRecord inventoryRecord)
        {
            this.Inventory = inventoryRecord;
        }
    }
}
