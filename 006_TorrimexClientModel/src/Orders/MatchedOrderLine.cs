/*
 * Wraps either an item line or a matched SKU line; each constructor sets one of them and leaves
 * the other null.
 */
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Model.Orders
{
    public class MatchedOrderLine
    {
        public ReadOrderItemDto ItemLine { get; set; }
        public MatchedOrderSku SkuLine { get; set; }

        public MatchedOrderLine(ReadOrderItemDto itemLine)
        {
            ItemLine = itemLine;
        }

        public MatchedOrderLine(MatchedOrderSku skuLine)
        {
            SkuLine = skuLine;
        }
    }
}
