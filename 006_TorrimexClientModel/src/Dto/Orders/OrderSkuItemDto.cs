/*
 * Describes one item held against an order sku: its name, tag and asset number, state, quantity,
 * place, and the item and sku ids.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders
{
    public class OrderSkuItemDto
    {
        public string ItemName { get; set; }
        public string TagNumber { get; set; }
        public string ItemState { get; set; }
        public double ItemQuantity { get; set; }
        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid ItemId { get; set; }
        public Guid SkuId { get; set; }
        public string AssetNumber { get; set; }
    }
}
