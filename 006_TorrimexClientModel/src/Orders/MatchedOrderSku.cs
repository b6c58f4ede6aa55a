/*
 * Pairs an order's sku line with a SKU id, which may be the line's own SKU or its inner SKU, and
 * projects the counts that result from adding a quantity.
 */
using System;
using System.Linq;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Orders
{
    public class MatchedOrderSku
    {
        public ReadOrderSkuDto OrderSkuLine { get; set; }
        public Guid SkuId { get; set; }

        public MatchedOrderSku(ReadOrderSkuDto orderSkuLine, Guid skuId)
        {
            OrderSkuLine = orderSkuLine;
            SkuId = skuId;
        }

        /// <summary>
        /// A quantity of the line's own SKU is added directly; any other quantity is divided by
        /// InnerQuantity first. Example: with ReceivedCount 2 and InnerQuantity 12, adding 6 gives
        /// 2.5. In that second case InnerQuantity must have a value, or Value throws.
        /// </summary>
        public double GetFutureReceiveCount(double amountToAdd)
        {
            if (OrderSkuLine.Id == SkuId)
            {
                return OrderSkuLine.ReceivedCount + amountToAdd;
            }

            return OrderSkuLine.ReceivedCount + (amountToAdd / OrderSkuLine.InnerQuantity).Value;
        }

        public bool IsStandardSkuTag()
        {
            return (SkuId == OrderSkuLine.Id && OrderSkuLine.SkuType == SkuType.Standard) ||
                   (OrderSkuLine.InnerSku != null && SkuId == OrderSkuLine.InnerSku.Id && OrderSkuLine.InnerSku.SkuType == SkuType.Standard);
        }

        public bool HasSkulineConstraints()
        {
            return OrderSkuLine.ExtendedProperties?.Any() ?? false;
        }


        /// <summary>
        /// Same conversion as GetFutureReceiveCount, applied to AllocatedCount.
        /// </summary>
        public double GetFutureAllocateCount(double amountToAdd)
        {
            if (OrderSkuLine.Id == SkuId)
            {
                return OrderSkuLine.AllocatedCount + amountToAdd;
            }

            return OrderSkuLine.AllocatedCount + (amountToAdd / OrderSkuLine.InnerQuantity).Value;
        }
    }
}
