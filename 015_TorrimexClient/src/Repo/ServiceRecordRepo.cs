/*
 * Client-side repository for service records on a remote service. Each public method picks a
 * relative endpoint from ServiceRecordUri and hands it, with any DTO, to the inherited Get, Post,
 * Delete or UploadMediaAsync helpers, then returns their result unchanged. The constructor sets up
 * the base class with its own SimpleHttpTransferer and the service name, so every call here goes
 * through that shared base state. Both typed query overloads run through the string-based one. The
 * two Handle overrides turn failures into ServiceRecordRepoException.
 */
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.ServiceRecords;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Query.Builder;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.RelativeUri;
using static System.String;

namespace Torrimex.Client.Repo
{
	public class ServiceRecordRepo : WebRepo, IServiceRecordRepo, IUploadMediaRepo<ServiceRecordDetailDto>
	{
		private readonly ISerialiserService _serialiser;

		/// <summary>
		/// A new SimpleHttpTransferer is built for each repo from the connectivity service and
		/// handler factory rather than injected, and ServiceRecordUri.ServiceName is passed to the
		/// base with the other dependencies.
		/// </summary>
		public ServiceRecordRepo(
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
			ServiceRecordUri.ServiceName)
		{
			_serialiser = serialiser;
		}

		/// <summary>
		/// The typed overload and the continuation variant both end up here, so a change to how
		/// GetServiceRecords is fetched affects all three. The options string may be null, its
		/// default, and is applied to the endpoint by ApplyOdataQueryOptions.
		/// </summary>
		public async Task<PageResult<ServiceRecordSummaryDto>> QueryServiceRecords(string oDataQueryOptions = null)
		{
			var endpoint = ServiceRecordUri.GetServiceRecords;
			var result = await Get<PageResult<ServiceRecordSummaryDto>>(endpoint.ApplyOdataQueryOptions(oDataQueryOptions));
			return result;
		}

		public async Task<PageResult<ServiceRecordSummaryDto>> QueryServiceRecords(IRestQuery<ServiceRecordSummaryDto> query)
		{
			var result = await QueryServiceRecords(query.AsRestQuery());
			return result;
		}

		/// <summary>
		/// Sends the same request as QueryServiceRecords, then wraps the returned page together
		/// with the original query through AsQueryResult.
		/// </summary>
		public async Task<IQueryResult<ServiceRecordSummaryDto>> QueryServiceRecordsContinuation(IRestQuery<ServiceRecordSummaryDto> query)
		{
			var result = await QueryServiceRecords(query.AsRestQuery());
			return result.AsQueryResult(query);
		}

		public async Task<ServiceRecordDetailDto> CreateServiceRecord(AddServiceRecordDto dto)
		{
			var endpoint = ServiceRecordUri.CreateServiceRecord;
			var result = await Post<ServiceRecordDetailDto>(dto, endpoint);
			return result;
		}

		/// <summary>
		/// Updates, tag changes, completion and cancellation are all POSTs to separate endpoints,
		/// and each returns the record's detail as the server sends it back.
		/// </summary>
		public async Task<ServiceRecordDetailDto> UpdateServiceRecord(UpdateServiceRecordDto dto)
		{
			var endpoint = ServiceRecordUri.UpdateServiceRecord;
			var result = await Post<ServiceRecordDetailDto>(dto, endpoint);
			return result;
		}

		public async Task<ServiceRecordDetailDto> UpdateServiceRecordTags(UpdateServiceRecordTagsDto dto)
		{
			var endpoint = ServiceRecordUri.UpdateServiceRecordTags;
			var result = await Post<ServiceRecordDetailDto>(dto, endpoint);
			return result;
		}

		public async Task<ServiceRecordDetailDto> CompleteServiceRecord(CompleteServiceRecordDto dto)
		{
			var endpoint = ServiceRecordUri.CompleteServiceRecord;
			var result = await Post<ServiceRecordDetailDto>(dto, endpoint);
			return result;
		}

		public async Task<ServiceRecordDetailDto> CancelServiceRecord(CancelServiceRecordDto dto)
		{
			var endpoint = ServiceRecordUri.CancelServiceRecord;
			var result = await Post<ServiceRecordDetailDto>(dto, endpoint);
			return result;
		}

		public async Task<ServiceRecordDetailDto> GetDetail(Guid id)
		{
			var result = await Get<ServiceRecordDetailDto>(ServiceRecordUri.GetDetail(id));
			return result;
		}

		/// <summary>
		/// Fetches several records in one call by POSTing the request DTO, so the selection travels
		/// in the body rather than the URI.
		/// </summary>
		public async Task<List<ServiceRecordDetailDto>> GetDetails(GetServiceRecordsDto dto)
		{
			var result = await Post<List<ServiceRecordDetailDto>>(dto, ServiceRecordUri.GetDetails);
			return result;
		}

		/// <summary>
		/// Calls the inherited Delete overload with the built endpoint and returns its bool as is.
		/// </summary>
		public async Task<bool> Delete(Guid id)
		{
			var endpoint = ServiceRecordUri.Delete(id);
			var result = await Delete(endpoint);
			return result;
		}

		public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
		{
			var result = await UploadMediaAsync(mediaDto, inputStream, fullFilePath, ServiceRecordUri.UploadMedia);
			return result;
		}

		/// <summary>
		/// Uses the same endpoint and helper as UploadMedia but passes null for the stream and the
		/// file path, so the DTO is the only content given to the helper.
		/// </summary>
		public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
		{
			var result = await UploadMediaAsync(mediaDto, null, null, ServiceRecordUri.UploadMedia);
			return result;
		}

		/// <summary>
		/// Both ids travel in the URI, so the POST body is null and the returned detail is passed
		/// straight back.
		/// </summary>
		public async Task<ServiceRecordDetailDto> MakePrimaryImage(Guid id, Guid mediaId)
		{
			var result = await Post<ServiceRecordDetailDto>(null, ServiceRecordUri.SetPrimaryImage(id, mediaId));
			return result;
		}

		/// <summary>
		/// Uses the generic Delete, so the record's detail is returned instead of the bool that
		/// Delete(Guid) gives.
		/// </summary>
		public async Task<ServiceRecordDetailDto> DeleteMedia(Guid id, Guid mediaId)
		{
			var result = await Delete<ServiceRecordDetailDto>(ServiceRecordUri.DeleteMedia(id, mediaId));
			return result;
		}

		/// <summary>
		/// This override is not async, so the exception is thrown straight to the caller of Handle
		/// and no Task is ever returned.
		/// </summary>
		public override Task Handle(
			IEnumerable<CustomResponseMessage> serverMessages,
			HttpStatusCode statusCode,
			string url,
			string payload)
		{
			//Handle hard-coded specifics if required
			throw new ServiceRecordRepoException(serverMessages, statusCode, url, payload);
		}

		/// <summary>
		/// Because this override is async, the response body is read first and the exception
		/// surfaces when the returned Task is awaited. The message joins url, payload and body with
		/// " -- ".
		/// </summary>
		public override async Task Handle(HttpResponseMessage response, string url, string payload)
		{
			//Handle hard-coded specifics if required
			var responseString = await GetResponseString(response);
			throw new ServiceRecordRepoException($"{url} -- {payload} -- {responseString}");
		}
	}
}
