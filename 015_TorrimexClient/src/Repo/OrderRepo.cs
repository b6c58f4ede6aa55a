/*
 * Client for the order endpoints: filtered paging, reads by id, create, update, delete, an
 * integration view of an order, snapshot attachment and four processing steps. Every method builds
 * a relative route and delegates to the inherited Get, Post or Delete. The constructor gives the
 * WebRepo base the Api/Orders service name and a freshly built SimpleHttpTransferer. Failures
 * passed to the Handle overrides always end as OrderRepoException, built either from the raw
 * response or from parsed server messages.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for orders (Api/Orders). Server refusals become OrderRepoExceptions.
    /// </summary>
    public class OrderRepo : WebRepo, IOrderRepo
    {
        private const string ServiceName = "Api/Orders";

        /// <summary>
        /// Builds a separate SimpleHttpTransferer for this repository from the handler factory,
        /// connectivity service and transfer config.
        /// </summary>
        public OrderRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// Both query overloads end here, so GetFilteredOrders and the WithODataOptions call are
        /// set in one place.
        /// </summary>
        public async Task<PageResult<OrderSummaryDto>> QueryOrders(string oDataQueryOptions = null) =>
            await Get<PageResult<OrderSummaryDto>>(WithODataOptions("GetFilteredOrders", oDataQueryOptions));

        /// <summary>
        /// Typed overload. Unlike the item, person, place and reason repositories, there is no
        /// continuation variant, so callers receive only the raw page.
        /// </summary>
        public async Task<PageResult<OrderSummaryDto>> QueryOrders(IRestQuery<OrderSummaryDto> query) => await QueryOrders(query.AsRestQuery());

        public async Task<OrderDetailDto> GetOrderById(Guid id) => await Get<OrderDetailDto>($"GetOrder/{id}");

        public async Task<OrderDetailDto> CreateOrder(AddOrderDto addDto) => await Post<OrderDetailDto>(addDto, "CreateOrder");

        public async Task<OrderDetailDto> UpdateOrder(UpdateOrderDto updateDto) => await Post<OrderDetailDto>(updateDto, "UpdateOrder");

        public async Task<bool> DeleteOrder(Guid id) => await Delete($"DeleteOrder/{id}");

        /// <summary>
        /// Returns the shared-kernel OrderIntegrationDto from its own route, not the order detail
        /// DTO.
        /// </summary>
        public async Task<OrderIntegrationDto> GetIntegrationOrder(Guid id) => await Get<OrderIntegrationDto>($"GetIntegrationOrder/{id}");

        /// <summary>
        /// When processTags is true, "/true" is appended, e.g. AddSnapshotToOrder/true. When it is
        /// false, the post goes to the bare route, so the flag appears in the path only when set.
        /// </summary>
        public async Task<OrderOperationResultDto> AddSnapshotToOrder(AddOrderSnapshotDto dto, bool processTags = false) =>
            await Post<OrderOperationResultDto>(dto, processTags ? "AddSnapshotToOrder/true" : "AddSnapshotToOrder");

        /// <summary>
        /// Allocate, Dispatch, Receive and Complete share ProcessOrderDto and
        /// OrderOperationResultDto. The route string alone selects the step.
        /// </summary>
        public async Task<OrderOperationResultDto> Allocate(ProcessOrderDto dto) => await Post<OrderOperationResultDto>(dto, "Allocate");

        public async Task<OrderOperationResultDto> Dispatch(ProcessOrderDto dto) => await Post<OrderOperationResultDto>(dto, "Dispatch");

        public async Task<OrderOperationResultDto> Receive(ProcessOrderDto dto) => await Post<OrderOperationResultDto>(dto, "Receive");

        public async Task<OrderOperationResultDto> Complete(ProcessOrderDto dto) => await Post<OrderOperationResultDto>(dto, "Complete");

        /// <summary>
        /// Awaits the response text before throwing, so the OrderRepoException is stored in the
        /// returned task. Its message is url -- payload -- body.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new OrderRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Not async: the exception is thrown at the call rather than through a faulted task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new OrderRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
