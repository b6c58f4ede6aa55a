/*
 * Bundles an order id, one of its order sku items and a consolidated sku line; the constructor
 * sets all three once.
 */
using System;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Model.Orders
{
    public class OrderSkuLineRemoveTag
    {
        public Guid OrderId { get; private set; }
        public OrderSkuItemDto OrderItem { get; private set; }
        public ConsolidatedOrderSkuLine SkuLine { get; private set; }

        public OrderSkuLineRemoveTag(Guid orderId, OrderSkuItemDto orderItem, ConsolidatedOrderSkuLine skuLine)
        {
            OrderId = orderId;
            OrderItem = orderItem;
            SkuLine = skuLine;
        }
    }
}
