/*
 * Maps an order to the processing step it can take next. The choice depends on both its order type
 * and its current order state. Any pair not listed explicitly falls through to CannotProcess.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Processors.Orders
{
    public static class OrderProcessorHelpers
    {
        public static OrderProcessStage GetOrderStage(this OrderDetailDto orderDetail)
        {
            switch (orderDetail.OrderType)
            {
                // Sales and transfer-out orders can only be received, and only while Open or
                // Receipting.
                case OrderType.SalesOrder:
                case OrderType.TransferOutOrder:
                    // if it perhaps isn't being dispatched or wasn't in the first place, see if they want to receive it in
                    switch (orderDetail.OrderState)
                    {
                        case OrderStateType.Open:
                        case OrderStateType.Receipting:
                            return OrderProcessStage.CanReceive;
                        default:
                            return OrderProcessStage.CannotProcess;
                    }
                // Purchase and transfer-request orders can reach all three stages. Receipted still
                // counts as receivable, whereas a Receipted sales order yields CannotProcess.
                case OrderType.PurchaseOrder:
                case OrderType.TransferRequestOrder:
                    switch (orderDetail.OrderState)
                    {
                        case OrderStateType.Open:
                        case OrderStateType.Planning:
                            return OrderProcessStage.CanAllocate;
                        case OrderStateType.Receipting:
                        case OrderStateType.Receipted:
                            return OrderProcessStage.CanReceive;
                        case OrderStateType.Dispatching:
                            return OrderProcessStage.CanDispatch;
                        default:
                            return OrderProcessStage.CannotProcess;
                    }
                // Every other order type follows the purchase rules for allocation and dispatch,
                // but can never be received. For example, a Receipting order of such a type gives
                // CannotProcess.
                default:
                    switch (orderDetail.OrderState)
                    {
                        case OrderStateType.Dispatching:
                            return OrderProcessStage.CanDispatch;
                        case OrderStateType.Planning:
                        case OrderStateType.Open:
                            return OrderProcessStage.CanAllocate;
                        default:
                            return OrderProcessStage.CannotProcess;
                    }
            }
        }
    }
}
