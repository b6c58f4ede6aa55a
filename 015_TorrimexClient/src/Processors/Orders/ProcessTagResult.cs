/*
 * Immutable result of one tag event: whether the tag matched an order line, its GTIN (possibly
 * empty), and the matched SKU or item line, at most one of which OrderReceiver sets.
 */
using Torrimex.Client.Contract.Processors;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Processors.Orders
{
    class ProcessTagResult : IProcessTagResult
    {
        public ProcessTagResult(bool isRecognised, string gtin, ReadOrderSkuDto skuLineItem = null, ReadOrderItemDto itemLineItem = null)
        {
            IsRecognised = isRecognised;
            Gtin = gtin;
            SkuLineItem = skuLineItem;
            ItemLineItem = itemLineItem;
        }

        public bool IsRecognised { get; }
        public ReadOrderSkuDto SkuLineItem { get; }
        public ReadOrderItemDto ItemLineItem { get; }
        public string Gtin { get; }
    }
}
