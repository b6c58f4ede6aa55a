using System;
using System.Threading.Tasks;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Query;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// The online repo of orders: queries, details and the order operations.
    /// </summary>
    public interface IOrderRepo : IBaseWebRepo
    {
        /// <summary>
        /// One page of orders matching the OData options; the total count is always asked for.
        /// </summary>
        Task<PageResult<OrderSummaryDto>> QueryOrders(string oDataQueryOptions = null);

        /// <summary>
        /// One page of orders matching the query.
        /// </summary>
        Task<PageResult<OrderSummaryDto>> QueryOrders(IRestQuery<OrderSummaryDto> query);

        /// <summary>
        /// The order with the id.
        /// </summary>
        Task<OrderDetailDto> GetOrderById(Guid id);

        /// <summary>
        /// Creates an order.
        /// </summary>
        Task<OrderDetailDto> CreateOrder(AddOrderDto addDto);

        /// <summary>
        /// Updates an order.
        /// </summary>
        Task<OrderDetailDto> UpdateOrder(UpdateOrderDto updateDto);

        /// <summary>
        /// Deletes the order; true when the server removed it.
        /// </summary>
        Task<bool> DeleteOrder(Guid id);

        /// <summary>
        /// The order in the integration shape: its SKU lines and unique items.
        /// </summary>
        Task<OrderIntegrationDto> GetIntegrationOrder(Guid id);

        /// <summary>
        /// Adds read tags to the order; with processTags the tagged items are also allocated (or
        /// received while the order is receiving).
        /// </summary>
        Task<OrderOperationResultDto> AddSnapshotToOrder(AddOrderSnapshotDto dto, bool processTags = false);

        /// <summary>
        /// Allocates the order.
        /// </summary>
        Task<OrderOperationResultDto> Allocate(ProcessOrderDto dto);

        /// <summary>
        /// Dispatches the order.
        /// </summary>
        Task<OrderOperationResultDto> Dispatch(ProcessOrderDto dto);

        /// <summary>
        /// Receives the order.
        /// </summary>
        Task<OrderOperationResultDto> Receive(ProcessOrderDto dto);

        /// <summary>
        /// Completes the order.
        /// </summary>
        Task<OrderOperationResultDto> Complete(ProcessOrderDto dto);
    }
}
