using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Orders;
using System;

namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Thrown whenever the Order Processor encounters
    /// an error on processing a tag or sku line. This error
    /// reflects a exception with the tag / sku push/ sku pull
    /// and should requires client intervention. E.g
    /// Tag pushed is a Stock Item although the order
    /// is a Transfer Out request
    /// </summary>
    public class OrderProcessorErrorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Depending on where the error occurred, only some of the line and detail properties are
        /// set; the rest default to null.
        /// </summary>
        public ConsolidatedOrderItemLine ItemLine { get; private set; }
        public ConsolidatedOrderSkuLine SkuLine { get; private set; }
        public OrderProcessTagResult ProcessResult { get; private set; }
        public string TagNumber { get; private set; }

        public ItemDetailDto ItemDetail { get; private set; }

        /// <summary>
        /// Only the result and the tag number are required. Pass whichever of the item line, sku
        /// line or item detail apply.
        /// </summary>
        public OrderProcessorErrorEventArgs(OrderProcessTagResult processResult, string tagNumber, ConsolidatedOrderItemLine itemLine = null, ConsolidatedOrderSkuLine skuLine = null, ItemDetailDto itemDetail = null )
        {
            ProcessResult = processResult;
            TagNumber = tagNumber;
            ItemLine = itemLine;
            SkuLine = skuLine;
            ItemDetail = itemDetail;
        }
    }
}
