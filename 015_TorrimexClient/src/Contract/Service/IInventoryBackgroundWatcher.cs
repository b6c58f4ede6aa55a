using System;
using Torrimex.Client.Service.Inventory;
using Navigator.SharedKernel.Events;
// ReSharper disable InconsistentNaming

namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Hosted service for tracking inventory background tasks in separate processes
    /// </summary>
    public interface IInventoryBackgroundWatcher
    {
        /// <summary>
        /// When all currently assigned tasks formally complete - not used for task record state
        /// </summary>
        event EventHandler<InventoryBackgroundTasksCompleteEventArgs> BackgroundTasksComplete;
        /// <summary>
        /// Assign a new task to the watcher, it is complete when the event handler shows itComplete == true (or receive a callback)
        /// </summary>
        /// <param name="inventoryId">The inventory id</param>
        InventoryBackgroundTaskRecord WatchBackgroundTask(Guid inventoryId, Guid bgTaskId);
        /// <summary>
        /// Receives system events that the watcher matches against the tasks it is watching.
        /// </summary>
        void OnSystemEventMessage(SystemEventMessage message);
        /// <summary>
        /// Starts queueing incoming messages, to be used together with StopMessageQueueing.
        /// </summary>
        void StartMessageQueueing();
        /// <summary>
        /// Stops queueing incoming messages started by StartMessageQueueing.
        /// </summary>
        void StopMessageQueueing();
    }
}
