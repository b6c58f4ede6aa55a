/*
 * Sends advanced-search queries to the server and turns failed responses into exceptions. Each
 * search method posts the same AdvancedSearchDto to its own AdvancedSearchUri address and reads
 * the reply as a PageResult of the matching detail DTO, with transport, authentication and
 * deserialisation done by the inherited WebRepo Post. The two Handle overrides replace the base
 * class's response handling, and both throw, so any response routed to them surfaces as an
 * AdvancedSearchRepoException.
 */
namespace Torrimex.Client.Repo
{
	using System.Net;
	using System.Threading.Tasks;
	using System.Collections.Generic;
	using System.Net.Http;

	using Contract;
	using Contract.Repo;
	using Contract.Repo.Base;
	using Contract.Http;
	using Contract.Config;
	using Contract.Service;

	using Model;
	using Model.Uri;
	using Model.Dto.Items;
	using Model.Dto.Skus;
	using Model.Dto.Orders;
	using Model.Dto.Tasks;
	using Model.Dto.Places;
	using Model.Dto.Persons;
	using Model.Dto.Collections;
	using Model.Dto.AdvancedSearch;
	using Model.Responses;
	using Melvetor.Squid.Contract.Services;
	using Exceptions;

	/// <summary>
	/// Every search method differs only in its URI and result type, so adding a search means adding
	/// a constant to AdvancedSearchUri and one more method with the same shape.
	/// </summary>
	public class AdvancedSearchRepo : WebRepo, IAdvancedSearchRepo
	{
		/// <summary>
		/// A new SimpleHttpTransferer is built from the connectivity service and handler factory
		/// here rather than injected, and AdvancedSearchUri.ServiceName is passed so the base class
		/// can tell which service these requests belong to.
		/// </summary>
		public AdvancedSearchRepo(
			IAuthenticationRepo authenticationRepo,
			ITorrimexOnlineConnectivityService onlineConnectivityService,
			IHttpClientHandlerFactory httpClientHandlerFactory,
			IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
			IServerLocationService serverLocationService,
			ISerialiserService serialiser) :
				base(authenticationRepo, onlineConnectivityService, 
					new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
					transferAuthorisedConfig, serverLocationService, serialiser, 
					AdvancedSearchUri.ServiceName)
		{
		}

		public async Task<PageResult<ItemDetailDto>> SearchItems(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchItems;

			// The generic argument fixes the shape the base class deserialises the reply into; it
			// must match what the server returns at this URI.
			return await this.Post<PageResult<ItemDetailDto>>(dto, url);
		}

		public async Task<PageResult<SkuDetailDto>> SearchSkus(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchSkus;

			return await this.Post<PageResult<SkuDetailDto>>(dto, url);
		}

		public async Task<PageResult<ItemStateHistoryDetailDto>> SearchItemStateHistory(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchItemStateHistory;

			return await this.Post<PageResult<ItemStateHistoryDetailDto>>(dto, url);
		}

		public async Task<PageResult<PlaceDetailDto>> SearchPlaces(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchPlaces;

			return await this.Post<PageResult<PlaceDetailDto>>(dto, url);
		}

		public async Task<PageResult<PersonDetailDto>> SearchPersons(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchPersons;

			return await this.Post<PageResult<PersonDetailDto>>(dto, url);
		}

		public async Task<PageResult<CollectionDetailDto>> SearchCollections(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchCollections;

			return await this.Post<PageResult<CollectionDetailDto>>(dto, url);
		}

		public async Task<PageResult<TaskDetailDto>> SearchTasks(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchTasks;

			return await this.Post<PageResult<TaskDetailDto>>(dto, url);
		}

		public async Task<PageResult<OrderDetailDto>> SearchOrders(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchOrders;

			return await this.Post<PageResult<OrderDetailDto>>(dto, url);
		}

		public async Task<PageResult<OrderLineReportDetailDto>> SearchOrderLines(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchOrderLines;

			return await this.Post<PageResult<OrderLineReportDetailDto>>(dto, url);
		}

		public async Task<PageResult<ItemPlaceMovementHistoryDetailDto>> SearchItemMovements(AdvancedSearchDto dto)
		{
			var url = AdvancedSearchUri.SearchItemMovements;

			return await this.Post<PageResult<ItemPlaceMovementHistoryDetailDto>>(dto, url);
		}

		/// <summary>
		/// Used for a reply that carries no structured server messages, so the raw response body is
		/// read and put into the exception text.
		/// </summary>
		public override async Task Handle(
			HttpResponseMessage responseMessage,
			string url,
			string payload)
		{
			var responseString = await WebRepo.GetResponseString(responseMessage);

			// The message joins the URL, the sent payload and the body with " -- ", so url "a",
			// payload "{}" and body "err" give "a -- {} -- err".
			throw new AdvancedSearchRepoException(url + " -- " + payload + " -- " + responseString);
		}

		/// <summary>
		/// Used for a reply the server described with its own messages, so those messages and the
		/// status code are kept as structured exception data instead of being flattened into text.
		/// </summary>
		public override Task Handle(
			IEnumerable<CustomResponseMessage> serverMessages,
			HttpStatusCode statusCode,
			string url,
			string payload)
		{
			throw new AdvancedSearchRepoException(serverMessages, statusCode, url, payload);
		}
	}
}
