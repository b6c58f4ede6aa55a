/*
 * Request to process an order, built only from its id, with optional notification on completion.
 */
using System;

namespace Torrimex.Client.Model.Dto.Orders;

public class ProcessOrderDto
{
    public Guid OrderId { get; set; }
    public bool NotifyOnceComplete { get; set; }
    public Guid? NotificationRecipientId { get; set; }

    public ProcessOrderDto(Guid orderId)
    {
        OrderId = orderId;
    }
}
