/*
 * Wraps an OrderPrintModel in a message so subscribers receive the updated order details.
 */
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Messenger.Messages;

public class OrderUpdatedMessage : XMessage
{
    public OrderPrintModel OrderDetail { get; }

    public OrderUpdatedMessage(OrderPrintModel dto)
    {
        OrderDetail = dto;
    }
}
