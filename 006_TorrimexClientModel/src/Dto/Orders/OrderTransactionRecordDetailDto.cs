/*
 * Describes one record within an order transaction: the order sku and item it refers to, the tag
 * number, and six violation flags.
 */
using System;
using Torrimex.Client.Model.Dto.Items;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderTransactionRecordDetailDto
    {
        public Guid Id { get; set; }
        public Guid? OrderSkuId { get; set; }
        public ReadOrderSkuDto OrderSku { get; set; }
        public Guid? ItemId { get; set; }
        public ItemSummaryDto Item { get; set; }
        public string TagNumber { get; set; }
        /// <summary>
        /// Each flag is a separate boolean, so one record can carry several violations at once.
        /// </summary>
        public bool IsFromPlaceViolation { get; set; }
        public bool IsQtyViolation { get; set; }
        public bool IsCustomPropertyViolation { get; set; }
        public bool IsItemStateViolation { get; set; }
        public bool IsOrderSkuViolation { get; set; }
        public bool IsOrderSkuReceiptViolation { get; set; }
    }
}
