/*
 * Maps an order's type and state to the processing step the order can take next.
 */
#nullable enable
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Orders
{
    public static class OrderProcessorHelpers
    {

        /// <summary>
        /// Inbound and Return orders can only receive. Transfer and Loan orders allocate, dispatch
        /// and then receive. All other types allocate and dispatch but never receive. Any state not
        /// listed gives CannotProcess.
        /// </summary>
        public static OrderProcessStage GetOrderStage(this OrderDetailDto orderDetail)
        {
            switch (orderDetail.OrderType)
            {
                // Example: an Inbound order that is already Allocated gives CannotProcess.
                case OrderType.Inbound:
                case OrderType.Return:
                    return orderDetail.OrderState switch
                    {
                        OrderStateType.Open => OrderProcessStage.CanReceive,
                        OrderStateType.Receiving => OrderProcessStage.CanReceive,
                        _ => OrderProcessStage.CannotProcess
                    };
                // Example: a Transfer in Dispatched gives CanReceive, while an order of an
                // unlisted type in Dispatched gives CannotProcess.
                case OrderType.Transfer:
                case OrderType.Loan:
                    return orderDetail.OrderState switch
                    {
                        OrderStateType.Open => OrderProcessStage.CanAllocate,
                        OrderStateType.Allocating => OrderProcessStage.CanAllocate,
                        OrderStateType.Dispatched => OrderProcessStage.CanReceive,
                        OrderStateType.Receiving => OrderProcessStage.CanReceive,
                        OrderStateType.Allocated => OrderProcessStage.CanDispatch,
                        _ => OrderProcessStage.CannotProcess
                    };
                default:
                    return orderDetail.OrderState switch
                    {
                        OrderStateType.Open => OrderProcessStage.CanAllocate,
                        OrderStateType.Allocating => OrderProcessStage.CanAllocate,
                        OrderStateType.Allocated => OrderProcessStage.CanDispatch,
                        _ => OrderProcessStage.CannotProcess
                    };
            }
        }

    }
}
