/*
 * Pairs an order id with one of its consolidated item lines; both are fixed at construction.
 */
using System;

namespace Torrimex.Client.Model.Orders
{
    public class OrderItemLineRemoveTag
    {
        public Guid OrderId { get; private set; }
        public ConsolidatedOrderItemLine ItemLine { get; private set; }

        public OrderItemLineRemoveTag(Guid orderId, ConsolidatedOrderItemLine itemLine)
        {
            OrderId = orderId;
            ItemLine = itemLine;
        }
    }
}
