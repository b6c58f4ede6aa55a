/*
 * Manages orders in processing: in-progress orders are loaded, orders are added or updated, items
 * are added, allocated or received by tag number, and orders are completed or dispatched. It also
 * counts printed tags per order line by order and SKU id, checks a print model for pending order
 * items, and exposes a LockOrders and ReleaseLock pair.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IOrderProcessorService
    {
        Task LoadInprogressOrders();
        OrderPrintModel AddOrderToProcessor(OrderDetailDto order);
        Task<OrderPrintModel> AddItemToOrder(Guid orderId, string tagNo);
        Task<OrderPrintModel> AddItemsToOrder(Guid orderId, List<string> tagNos);
        Task<OrderPrintModel> AllocateItemToOrder(Guid orderId, string tagNo);
        Task<OrderPrintModel> CompleteOrder(Guid id);
        Task<OrderPrintModel> DispatchOrder(Guid id);
        OrderPrintModel GetOrder(Guid id);
        Task<OrderDetailDto> ReceiveItemForOrder(Guid orderId, string tagNo);
        OrderPrintModel UpdateOrder(OrderDetailDto order);

        void RecordTagPrinted(Guid orderId, Guid skuId);
        int GetOrderLineTagPrintedCount(Guid orderId, Guid skuId);

        Task<bool> HasPendingOrderItemsToProcess(PrintModel printModel);

        void LockOrders();
        void ReleaseLock();
    }
}
