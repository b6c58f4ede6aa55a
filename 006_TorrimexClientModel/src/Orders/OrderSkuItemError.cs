/*
 * Records a per-tag problem for an item on a sku line; the constructor leaves Error null until it
 * is set.
 */
using Torrimex.Client.Model.Dto.Items;

namespace Torrimex.Client.Model.Orders
{
    public class OrderSkuItemError
    {
        public string TagNumber { get; set; }
        public ItemDetailDto ItemDetail { get; set; }
        public string Error { get; set; }

        public OrderSkuItemError(string tagNumber, ItemDetailDto itemDetailDto)
        {
            TagNumber = tagNumber;
            ItemDetail = itemDetailDto;
        }
    }
}
