/*
 * Carries the order and SKU identifiers for an order item that needs processing, either given
 * directly or taken from a PrintModel along with its batch id.
 */
using System;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Messenger.Messages;

public class OrderItemProcessMessage : XMessage
{
    //various properties associated with the message
    public Guid OrderId { get; }
    public Guid SkuId { get; }
    public Guid PrintBatchId { get; }



    /// <summary>
    /// PrintBatchId is never set here, so it stays Guid.Empty.
    /// </summary>
    public OrderItemProcessMessage(Guid orderId, Guid skuId)
    {
        this.OrderId = orderId;
        this.SkuId = skuId;
    }

    public OrderItemProcessMessage(PrintModel printModel)
    {
        // OrderId is nullable, and .Value throws when it has no value.
        this.OrderId = printModel.OrderId.Value;
        // When UseInnerSku is set, the inner SKU's id is sent in place of the summary SKU's own
        // id.
        this.SkuId = printModel.UseInnerSku ? printModel.SkuSummary.InnerSku.Id : printModel.SkuSummary.Id;
        this.PrintBatchId = printModel.Id;
    }
}
