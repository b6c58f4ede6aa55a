/*
 * Client-side repository for service types. Methods choose an endpoint from ServiceTypeUri and
 * call the inherited Get, Post or Delete helpers; create, update and detail calls all return
 * ServiceTypeSummaryDto. GetSystemServiceType builds a typed query with QueryBuilder, runs it
 * through the same path as QueryServiceTypes and keeps the first hit. The constructor gives the
 * base class its own SimpleHttpTransferer and the service name. Both Handle overrides turn
 * failures into ServiceTypeRepoException.
 */
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ServiceMasters;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.RelativeUri;
using static System.String;

namespace Torrimex.Client.Repo
{
	public class ServiceTypeRepo : WebRepo, IServiceTypeRepo
	{
		private readonly ISerialiserService _serialiser;

		public ServiceTypeRepo(
			IAuthenticationRepo authenticationRepo,
			ITorrimexOnlineConnectivityService onlineConnectivityService,
			IHttpClientHandlerFactory httpClientHandlerFactory,
			IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
			IServerLocationService serverLocationService,
			ISerialiserService serialiser) : base(
			authenticationRepo,
			onlineConnectivityService,
			new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
			transferAuthorisedConfig,
			serverLocationService,
			serialiser,
			ServiceTypeUri.ServiceName)
		{
			_serialiser = serialiser;
		}

		/// <summary>
		/// This string overload is the only place the GetServiceTypes endpoint is fetched. The
		/// typed overload, the continuation variant and GetSystemServiceType all reach it.
		/// </summary>
		public async Task<PageResult<ServiceTypeSummaryDto>> QueryServiceTypes(string oDataQueryOptions = null)
		{
			var endpoint = ServiceTypeUri.GetServiceTypes;
			var result = await Get<PageResult<ServiceTypeSummaryDto>>(endpoint.ApplyOdataQueryOptions(oDataQueryOptions));
			return result;
		}

		public async Task<PageResult<ServiceTypeSummaryDto>> QueryServiceTypes(IRestQuery<ServiceTypeSummaryDto> query)
		{
			var result = await QueryServiceTypes(query.AsRestQuery());
			return result;
		}

		/// <summary>
		/// Sends the same request as QueryServiceTypes, then wraps the page together with the
		/// original query through AsQueryResult.
		/// </summary>
		public async Task<IQueryResult<ServiceTypeSummaryDto>> QueryServiceTypesContinuation(IRestQuery<ServiceTypeSummaryDto> query)
		{
			var result = await QueryServiceTypes(query.AsRestQuery());
			return result.AsQueryResult(query);
		}

		public async Task<ServiceTypeSummaryDto> CreateServiceType(AddServiceTypeDto dto)
		{
			var endpoint = ServiceTypeUri.CreateServiceType;
			var result = await Post<ServiceTypeSummaryDto>(dto, endpoint);
			return result;
		}

		/// <summary>
		/// Like creation, an update is a POST to its own endpoint and returns the summary form.
		/// </summary>
		public async Task<ServiceTypeSummaryDto> UpdateServiceType(UpdateServiceTypeDto dto)
		{
			var endpoint = ServiceTypeUri.UpdateServiceType;
			var result = await Post<ServiceTypeSummaryDto>(dto, endpoint);
			return result;
		}

		public async Task<ServiceTypeSummaryDto> GetDetail(Guid id)
		{
			var endpoint = ServiceTypeUri.GetDetail(id);
			var result = await Get<ServiceTypeSummaryDto>(endpoint);
			return result;
		}

		/// <summary>
		/// Maps the enum to a filter on Type whose value is spelled like the enum member; for
		/// example, PickupItem adds Type "PickupItem". A value not listed in the switch adds no
		/// filter, so the first service type of the unfiltered page comes back. If nothing matches,
		/// FirstOrDefault returns null. Only the first match is kept, even when several records
		/// share the type.
		/// </summary>
		public async Task<ServiceTypeSummaryDto> GetSystemServiceType(SystemServiceType serviceType)
		{
			var queryBuilder = QueryBuilder<ServiceTypeSummaryDto>.NewQuery();
			switch (serviceType)
			{
				case SystemServiceType.DeliverSku:
					queryBuilder.And(x => x.Type, "DeliverSku");
					break;
				case SystemServiceType.PickupSku:
					queryBuilder.And(x => x.Type, "PickupSku");
					break;
				case SystemServiceType.DeliverItem:
					queryBuilder.And(x => x.Type, "DeliverItem");
					break;
				case SystemServiceType.PickupItem:
					queryBuilder.And(x => x.Type, "PickupItem");
					break;
				case SystemServiceType.DeliverGoods:
					queryBuilder.And(x => x.Type, "DeliverGoods");
					break;
				case SystemServiceType.PickupGoods:
					queryBuilder.And(x => x.Type, "PickupGoods");
					break;
			}

			var query = await QueryServiceTypes(queryBuilder.Build());
			var result = query.FirstOrDefault();
			return result;
		}

		/// <summary>
		/// Passes the built endpoint to the inherited Delete overload and returns its bool.
		/// </summary>
		public async Task<bool> Delete(Guid id)
		{
			var endpoint = ServiceTypeUri.Delete(id);
			var result = await Delete(endpoint);
			return result;
		}

		/// <summary>
		/// Throws synchronously, so callers get the exception from the call itself and never
		/// receive a Task.
		/// </summary>
		public override Task Handle(
			IEnumerable<CustomResponseMessage> serverMessages,
			HttpStatusCode statusCode,
			string url,
			string payload)
		{
			//Handle hard-coded specifics if required
			throw new ServiceTypeRepoException(serverMessages, statusCode, url, payload);
		}

		/// <summary>
		/// Reads the response body, then throws; the exception surfaces when the returned Task is
		/// awaited, with url, payload and body joined by " -- ".
		/// </summary>
		public override async Task Handle(HttpResponseMessage response, string url, string payload)
		{
			//Handle hard-coded specifics if required
			var responseString = await GetResponseString(response);
			throw new ServiceTypeRepoException($"{url} -- {payload} -- {responseString}");
		}
	}
}
