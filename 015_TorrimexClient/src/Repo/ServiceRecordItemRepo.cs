/*
 * Typed client for service-record-item endpoints, built on WebRepo like the other repos: each
 * method builds a path from ServiceRecordItemUri and calls an inherited Get, Post, Delete or
 * UploadMediaAsync helper. Create, update, delete and multi-fetch all work on batches: each sends
 * a DTO body by POST and gets a list back, while single-item reads and deletes put the Guid in the
 * path. Media calls share one upload endpoint, with hyperlinks sent without a stream. Both Handle
 * overrides turn error responses into a thrown ServiceRecordRepoException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.ServiceRecords;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    /// <inheritdoc cref="IServiceRecordItemRepo" />
    public class ServiceRecordItemRepo : WebRepo, IServiceRecordItemRepo
    {
        private readonly ISerialiserService _serialiser;
        /// <summary>
        /// Creates a dedicated SimpleHttpTransferer for this repo and registers it under
        /// ServiceRecordItemUri.ServiceName with the base.
        /// </summary>
        public ServiceRecordItemRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService, IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService, ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig, serverLocationService, serialiser, ServiceRecordItemUri.ServiceName)
        {
            _serialiser = serialiser;
        }

        public async Task<PageResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItems(string oDataQueryOptions = null)
        {
            var path = ServiceRecordItemUri.GetServiceRecordItems;

            // The options string is appended to the list path; the parameterless call fetches the
            // unfiltered list.
            return await Get<PageResult<ServiceRecordItemSummaryDto>>(path.ApplyOdataQueryOptions(oDataQueryOptions));
        }

        public async Task<PageResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItems(IRestQuery<ServiceRecordItemSummaryDto> query)
        {
            return await QueryServiceRecordItems(query.AsRestQuery());
        }

        public async Task<IQueryResult<ServiceRecordItemSummaryDto>> QueryServiceRecordItemsContinuation(IRestQuery<ServiceRecordItemSummaryDto> query)
        {
            // Fetches one page through the string overload, then wraps it with the originating
            // query via AsQueryResult.
            return (await QueryServiceRecordItems(query.AsRestQuery())).AsQueryResult(query);
        }

        public async Task<List<ServiceRecordItemDetailDto>> CreateServiceRecordItems(AddServiceRecordItemsDto dto)
        {
            var path = ServiceRecordItemUri.CreateServiceRecordItem;

            return await Post<List<ServiceRecordItemDetailDto>>(dto, path);
        }

        public async Task<List<ServiceRecordItemDetailDto>> UpdateServiceRecordItems(UpdateServiceRecordItemsDto dto)
        {
            var path = ServiceRecordItemUri.UpdateServiceRecordItem;

            return await Post<List<ServiceRecordItemDetailDto>>(dto, path);
        }

        public async Task<List<DeleteServiceRecordItemDto>> DeleteServiceRecordItems(DeleteServiceRecordItemsDto dto)
        {
            var path = ServiceRecordItemUri.DeleteServiceRecordItems;

            // Batch deletion goes through POST with a DTO body, and the server replies with one
            // DeleteServiceRecordItemDto per entry.
            return await Post<List<DeleteServiceRecordItemDto>>(dto, path);
        }

        public async Task<ServiceRecordItemDetailDto> GetDetail(Guid id)
        {
            var path = ServiceRecordItemUri.GetDetail(id);

            return await Get<ServiceRecordItemDetailDto>(path);
        }

        public async Task<List<ServiceRecordItemDetailDto>> GetDetails(GetServiceRecordItemsDto dto)
        {
            var path = ServiceRecordItemUri.GetDetails;

            // Fetching several details is a POST because the requested set travels in the body,
            // unlike the single-id GET above.
            return await Post<List<ServiceRecordItemDetailDto>>(dto, path);
        }


        public async Task<bool> Delete(Guid id)
        {
            var path = ServiceRecordItemUri.Delete(id);

            // Calls the inherited path-based Delete, which yields only a success flag, unlike
            // DeleteMedia below.
            return await Delete(path);
        }

        public async Task<bool> UploadMedia(Stream inputStream, string fullFilePath, UploadMediaDto mediaDto)
        {
            // Streams file content to the shared media endpoint, with fullFilePath passed along to
            // the upload helper.
            return await UploadMediaAsync(mediaDto, inputStream, fullFilePath, ServiceRecordItemUri.UploadMedia);
        }

        public async Task<bool> UploadHyperlink(UploadMediaDto mediaDto)
        {
            // Reuses the same upload endpoint with no stream and no file path, so only the DTO is
            // sent.
            return await UploadMediaAsync(mediaDto, null, null, ServiceRecordItemUri.UploadMedia);
        }

        public async Task<ServiceRecordItemDetailDto> MakePrimaryImage(Guid id, Guid mediaId)
        {
            var path = ServiceRecordItemUri.SetPrimaryImage(id, mediaId);

            // Both ids are carried in the path, so the POST has a null body; the updated item
            // comes back.
            return await Post<ServiceRecordItemDetailDto>(null, path);
        }

        public async Task<ServiceRecordItemDetailDto> DeleteMedia(Guid id, Guid mediaId)
        {
            var path = ServiceRecordItemUri.DeleteMedia(id, mediaId);

            // Uses the generic Delete overload so the caller gets the item as it is after the
            // media is removed.
            return await Delete<ServiceRecordItemDetailDto>(path);
        }


        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Wraps the server's messages, status, URL and payload in ServiceRecordRepoException;
            // this hook never completes normally.
            throw new ServiceRecordRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            var msg = await GetResponseString(response);
            // For responses handled as a raw message, the body text is read and joined with URL
            // and payload into the exception message.
            throw new ServiceRecordRepoException($"{url} -- {payload} -- {msg}");
        }
    }
}
