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
        Task<PageResult<OrderSummaryDto>> QueryOrders(string oDataQueryOptions = null);

        Task<PageResult<OrderSummaryDto>> QueryOrders(IRestQuery<OrderSummaryDto> query);

        Task<OrderDetailDto> GetOrderById(Guid id);

        Task<OrderDetailDto> CreateOrder(AddOrderDto addDto);

        Task<OrderDetailDto> UpdateOrder(UpdateOrderDto updateDto);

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

        Task<OrderOperationResultDto> Allocate(ProcessOrderDto dto);

        Task<OrderOperationResultDto> Dispatch(ProcessOrderDto dto);

        Task<OrderOperationResultDto> Receive(ProcessOrderDto dto);

        Task<OrderOperationResultDto> Complete(ProcessOrderDto dto);
    }
}
