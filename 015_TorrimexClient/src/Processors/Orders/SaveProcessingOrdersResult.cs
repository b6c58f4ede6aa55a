using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Processors.Orders
{
    /// <summary>
    /// Useful summary of what happened in a transaction when trying to save processing orders locally.
    /// </summary>
    public class SaveProcessingOrdersResult
    {
        /// <summary>
        /// Only Failed counts against success. NotRequired and Success both pass, and an empty
        /// OrderResults list is a success.
        /// </summary>
        public bool Success { get {
                //we check to see if the result is failed, that we can see if any have failed
                return OrderResults.All(x => x.AddResult != ProcessingOrderSaveResult.Failed && x.AppendItemResult != ProcessingOrderSaveResult.Failed && x.AppendSkuResult != ProcessingOrderSaveResult.Failed && x.RemoveResult != ProcessingOrderSaveResult.Failed);
                } }
        public List<ProcessingOrderSaveResultSet> OrderResults { get; set; } = new List<ProcessingOrderSaveResultSet>();
    }

    /// <summary>
    /// Holds the outcome of each save step for one order. The values are fixed when it is built.
    /// </summary>
    public class ProcessingOrderSaveResultSet
    {
        public Guid OrderId { get; private set; }
        public ProcessingOrderSaveResult AddResult { get; private set; }
        public ProcessingOrderSaveResult AppendItemResult { get; private set; }
        public ProcessingOrderSaveResult AppendSkuResult { get; private set; }
        public ProcessingOrderSaveResult RemoveResult { get; private set; }

        public ProcessingOrderSaveResultSet(Guid orderId, 
            ProcessingOrderSaveResult addResult, 
            ProcessingOrderSaveResult appendItemResult,
            ProcessingOrderSaveResult appendSkuResult, 
            ProcessingOrderSaveResult removeResult)
        {
            OrderId = orderId;
            AddResult = addResult;
            AppendItemResult = appendItemResult;
            AppendSkuResult = appendSkuResult;
            RemoveResult = removeResult;
        }

    }
}
