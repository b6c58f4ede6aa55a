/*
 * Holds an order's detail DTO together with an ad-hoc flag, both set by the constructor and
 * settable afterwards.
 */
using Torrimex.Client.Model.Dto.Orders;

namespace Torrimex.Client.Processors.Orders
{
    public class ProcessingOrder
    {
        public bool IsAdhoc { get; set; }

        public OrderDetailDto OrderDetail { get; set; }

        public ProcessingOrder(bool isAdhoc, OrderDetailDto orderDetail)
        {
            IsAdhoc = isAdhoc;
            OrderDetail = orderDetail;
        }
    }
}
