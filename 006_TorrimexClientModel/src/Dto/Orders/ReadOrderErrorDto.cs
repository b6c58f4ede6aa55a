/*
 * Reports one order error: an optional order sku id, the item involved, and six violation flags.
 */
using System;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class ReadOrderErrorDto
    {
        public Guid? OrderSkuId { get; set; }
        public ItemSummaryDto Item { get; set; }
        /// <summary>
        /// The flags are separate booleans, so several can be true for one error.
        /// </summary>
        public bool IsFromPlaceViolation { get; set; }
        public bool IsCustomPropertyViolation { get; set; }
        public bool IsItemStateViolation { get; set; }
        public bool IsOrderQtyViolation { get; set; }
        public bool IsOrderSkuViolation { get; set; }
        public bool IsSkuItemReceiptViolation { get; set; }
    }
}
