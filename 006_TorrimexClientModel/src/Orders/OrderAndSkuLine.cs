/*
 * Couples an order with one of its sku lines and fixes, at build time, the quantity constraint
 * that applies to the pair.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;

namespace Torrimex.Client.Model.Orders
{
    public class OrderAndSkuLine
    {
        public ReadOrderSkuDto SkuLine { get; private set; }
        public OrderDetailDto Order { get; private set; }
        //Check for sku line constraint first then fallback to order
        public OrderQtyActionType? OrderQtyConstraintCombined { get; private set; }

        /// <summary>
        /// Example: a null sku line action with the order's action set gives the order's action,
        /// and two nulls give null. The setters are private, so only this factory fills the
        /// properties.
        /// </summary>
        public static OrderAndSkuLine FromOrderAndSkuLine(OrderDetailDto order, ReadOrderSkuDto skuLine)
        {
            return new OrderAndSkuLine() { SkuLine = skuLine, Order = order, OrderQtyConstraintCombined = skuLine.OrderQtyConstraintAction ?? order.OrderQtyConstraintAction };
        }
    }
}
