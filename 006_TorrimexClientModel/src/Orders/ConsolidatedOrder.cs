using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Orders
{
    /// <summary>
    /// ConsolidatedOrder is always isolated to a single order but provides a consolidated SKU list and consolidated item list
    /// SKU list:
    ///     1. Ensures that each Sku is only listed once, consolidates the allocated, received and required counts.
    ///     since Skus are being consolidated
    ///     2. Items are placed into Skus lineSku.AllocatedItems and lineSKu.ReceivedItems lists.  In the instance
    ///     where the items items is not identified, the ID is null.
    /// Item list:
    ///     1. Items requested, not specified as part of a Sku. Covers Sku and Item requests
    ///     2. Full Item information instead of just the ID ref.
    /// </summary>
    public class ConsolidatedOrder
	{
		/// <summary>
		/// One entry per Sku, with the allocated, received and required counts summed across every
		/// source line for that Sku.
		/// </summary>
		public List<ConsolidatedOrderSkuLine> SkuLines { get; set; } = new List<ConsolidatedOrderSkuLine>();
		/// <summary>
		/// Item lines are kept apart from the Sku lines and hold full item detail rather than just
		/// an id reference.
		/// </summary>
		public List<ConsolidatedOrderItemLine> ItemLines { get; set; } = new List<ConsolidatedOrderItemLine>();

        /// <summary>
        /// Violations collected while the order is being consolidated, each tied to this order's
        /// id.
        /// </summary>
        public List<ConsolidatedOrderError> OrderErrors { get; set; } = new List<ConsolidatedOrderError>();
    }

    public class ConsolidatedOrderError
    {
        /// <summary>
        /// Private setter: the order id can only be set through a constructor. The parameterless
        /// constructor leaves it as Guid.Empty.
        /// </summary>
        public Guid OrderId { get; private set; }
        public ItemSummaryDto Item { get; set; }
        public SkuSummaryDto Sku { get; set; }

        public bool IsFromPlaceViolation { get; set; }
        public bool IsCustomPropertyViolation { get; set; }
        public bool IsItemStateViolation { get; set; }
        public bool IsOrderQtyViolation { get; set; }
        public bool IsOrderSkuViolation { get; set; }
        public bool IsSkuItemReceiptViolation { get; set; }
        public bool IsAppendSkuViolation { get; set; }
        public bool IsAppendItemViolation { get; set; }

        public ConsolidatedOrderError() { }
        public ConsolidatedOrderError(Guid orderId) { OrderId = orderId; }
        public ConsolidatedOrderError(Guid orderId, ItemSummaryDto item) : this(orderId) { Item = item; }
        public ConsolidatedOrderError(Guid orderId, SkuSummaryDto sku) : this(orderId) { Sku = sku; }

        /// <summary>
        /// Copies the item and the violation flags from a read error, but the Sku is left null
        /// here. The append-sku and append-item flags stay false, because the read error carries
        /// nothing for them.
        /// </summary>
        public static ConsolidatedOrderError FromReadOrderError(Guid orderId, ReadOrderErrorDto readOrderError)
        {
            var violation = new ConsolidatedOrderError(orderId);
            violation.Item = readOrderError.Item;
            violation.IsFromPlaceViolation = readOrderError.IsFromPlaceViolation;
            violation.IsCustomPropertyViolation = readOrderError.IsCustomPropertyViolation;
            violation.IsItemStateViolation = readOrderError.IsItemStateViolation;
            violation.IsOrderQtyViolation = readOrderError.IsOrderQtyViolation;
            violation.IsOrderSkuViolation = readOrderError.IsOrderSkuViolation;
            violation.IsSkuItemReceiptViolation = readOrderError.IsSkuItemReceiptViolation;
            return violation;
        }

    }

}
