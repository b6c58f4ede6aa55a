using Torrimex.Client.Model.Orders;
using System;

namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Thrown whenever the order processor updates 
    /// order line items (including error messages that
    /// require response reassurance from the client)
    /// e.g processor requests that user check if tags
    /// are on a Sku or not.
    /// </summary>
    public class OrderItemLineUpdatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Values are fixed at construction, so handlers cannot change them.
        /// </summary>
        public OrderLineAction Action { get; private set; }
        public ConsolidatedOrderItemLine ItemLine { get; private set; }
        public string TagNumber { get; private set; }

        /// <summary>
        /// The tag number comes before the line in the parameter list.
        /// </summary>
        public OrderItemLineUpdatedEventArgs(OrderLineAction action, string tagNumber, ConsolidatedOrderItemLine itemLine)
        {
            Action = action;
            ItemLine = itemLine;
            TagNumber = tagNumber;

        }
    }
}
