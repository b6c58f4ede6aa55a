/*
 * Result types for processing and saving orders. Per-order results carry save outcomes and
 * background task ids. The two batch results gather these together with a background record and a
 * notify flag, and each derives Success from the per-order outcomes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Orders
{
    public class ProcessOrderResult
    {
        public ProcessingOrderSaveResult SaveResult { get; set; }
        public Guid OrderId { get; set; }
        public List<Guid> BackgroundTaskIds { get; set; } = new List<Guid>();

        public ProcessOrderResult(Guid orderId)
        {
            OrderId = orderId;
            // Starts as Success, so a result counts as failed only once SaveResult is set to
            // Failed.
            SaveResult = ProcessingOrderSaveResult.Success;
        }
    }

    public class CompleteProcessingOrdersResult
    {
        public bool IsNotifyOnceComplete { get; set; }
        public OrderGroupBackgroundRecord BackgroundRecord { get; set; }
        public List<ProcessOrderResult> OrderResults { get; set; } = new List<ProcessOrderResult>();

        /// <summary>
        /// True when no order failed; an empty list also gives true, and any outcome other than
        /// Failed counts as success.
        /// </summary>
        public bool Success { get { return OrderResults.All(x => x.SaveResult != ProcessingOrderSaveResult.Failed); } }
    }

    public class SaveProcessingOrdersResult
    {
        public bool IsNotifyOnceComplete { get; set; }
        public OrderGroupBackgroundRecord BackgroundRecord { get; set; }

        public List<ProcessingOrderSaveResultSet> OrderResults { get; set; } = new List<ProcessingOrderSaveResultSet>();

        public bool Success
        {
            get
            {
                // All four outcomes of every order must be something other than Failed. A single
                // Failed field in any order makes the whole save unsuccessful, and an empty list
                // counts as a success.
                return OrderResults.All(x => x.AddResult != ProcessingOrderSaveResult.Failed &&
                                             x.AppendItemResult != ProcessingOrderSaveResult.Failed &&
                                             x.AppendSkuResult != ProcessingOrderSaveResult.Failed &&
                                             x.RemoveResult != ProcessingOrderSaveResult.Failed);
            }
        }

        public SaveProcessingOrdersResult(bool isNotifyOnceComplete)
        {
            IsNotifyOnceComplete = isNotifyOnceComplete;
        }
    }

    public class ProcessingOrderSaveResultSet
    {
        public Guid OrderId { get; private set; }
        public List<Guid> BackgroundTaskIds { get; private set; }
        public ProcessingOrderSaveResult AddResult { get; private set; }
        public ProcessingOrderSaveResult AppendItemResult { get; private set; }
        public ProcessingOrderSaveResult AppendSkuResult { get; private set; }
        public ProcessingOrderSaveResult RemoveResult { get; private set; }

        /// <summary>
        /// Read-only after construction; the task id list is stored as passed in, not copied.
        /// </summary>
        public ProcessingOrderSaveResultSet(Guid orderId, ProcessingOrderSaveResult addResult, ProcessingOrderSaveResult appendItemResult,
            ProcessingOrderSaveResult appendSkuResult, ProcessingOrderSaveResult removeResult, List<Guid> backgroundTaskIds)
        {
            OrderId = orderId;
            AddResult = addResult;
            AppendItemResult = appendItemResult;
            AppendSkuResult = appendSkuResult;
            RemoveResult = removeResult;
            BackgroundTaskIds = backgroundTaskIds;
        }
    }
}
