/*
 * Extends an order summary with a flattened view of one item. It adds the item's ids, name, tag
 * and asset numbers, place and state, plus the SKU's id, name, number, barcode and item code.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class ItemOrderSummaryDto : OrderSummaryDto
    {
        public Guid ItemId { get; set; }
        public string ItemName { get; set; }
        public string ItemTagNumber { get; set; }
        public string ItemAssetNumber { get; set; }
        public Guid ItemPlaceId { get; set; }
        public string ItemPlaceName { get; set; }
        public string ItemState { get; set; }
        public Guid SkuId { get; set; }
        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string SkuBarcodeNumber { get; set; }
        public string SkuItemCode { get; set; }
    }
}
