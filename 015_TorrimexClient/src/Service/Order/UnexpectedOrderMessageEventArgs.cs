/*
 * Carries the order payload of a GenerateOrderResult message that matched no watched background
 * task.
 */
using System;
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Service.Order
{
    public class UnexpectedOrderMessageEventArgs : System.EventArgs
    {
        public OrderDetailDto OrderDto { get; private set; }

        public UnexpectedOrderMessageEventArgs(OrderDetailDto orderDto)
        {
            OrderDto = orderDto;
        }
    }
}
