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
    public class OrderSkuLineUpdatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Property setters are private, so handlers receive the values fixed at construction.
        /// </summary>
        public OrderLineAction Action { get; private set; }
        public ConsolidatedOrderSkuLine SkuLine { get; private set; }
        public string TagNumber { get; private set; }

        /// <summary>
        /// The tag number comes before the line here, which differs from the property order.
        /// </summary>
        public OrderSkuLineUpdatedEventArgs(OrderLineAction action, string tagNumber, ConsolidatedOrderSkuLine skuLine)
        {
            SkuLine = skuLine;
            Action = action;
            TagNumber = tagNumber;

        }
    }
}
