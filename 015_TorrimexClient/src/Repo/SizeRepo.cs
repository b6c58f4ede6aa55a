/*
 * Gives client code access to the remote service's size endpoints on top of WebRepo, using routes
 * from RelativeUri.SizeUri. Typed queries are rendered with AsRestQuery and passed to the string
 * overload. That overload appends the options and forces a count. Get, create, update, delete and
 * bulk upsert each map to a single route. Failures are raised as SizeRepoException.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Sizes;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using RelativeUri = Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;


namespace Torrimex.Client.Repo
{
    public class SizeRepo : WebRepo, ISizeRepo
    {
        /// <summary>
        /// A separate SimpleHttpTransferer is created per instance; the base receives it along with
        /// the size service name.
        /// </summary>
        public SizeRepo(
          IAuthenticationRepo authenticationRepo,
          ITorrimexOnlineConnectivityService onlineConnectivityService,
          IHttpClientHandlerFactory httpClientHandlerFactory,
          IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
          IServerLocationService serverLocationService,
          Melvetor.Squid.Contract.Services.ISerialiserService serialiser,
          IHttpTransfererConfig httpTransfererConfig) : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, RelativeUri.SizeUri.ServiceName)
        {
        }

        /// <summary>
        /// Trace: null gives GetSizes + "?$count=true"; "?$skip=20" is appended unchanged and then
        /// gets "&amp;$count=true".
        /// </summary>
        public async Task<PageResult<SizeSummaryDto>> QuerySizes(string oDataQueryOptions = null)
        {
            string uri = RelativeUri.SizeUri.GetSizes;
            if (!String.IsNullOrEmpty(oDataQueryOptions))
            {
                // Indexing the first character is only reached once IsNullOrEmpty has ruled out an
                // empty string.
                if (oDataQueryOptions[0] != '?')
                    uri += "?";
                uri += oDataQueryOptions;
            }
            // A query that already names $count in any form is left alone, so no second count
            // parameter is added.
            if (!uri.Contains("$count"))
                uri += uri.Contains("?") ? "&$count=true" : "?$count=true";
            return await Get<PageResult<SizeSummaryDto>>(uri);
        }

        public async Task<PageResult<SizeSummaryDto>> QuerySizes(IRestQuery<SizeSummaryDto> query)
        {
            return await QuerySizes(query.AsRestQuery());
        }

        public async Task<IQueryResult<SizeSummaryDto>> QuerySizesContinuation(IRestQuery<SizeSummaryDto> query)
        {
            // The page is paired with the query through AsQueryResult so the caller receives an
            // IQueryResult rather than the raw page.
            var pageResult = await QuerySizes(query.AsRestQuery());
            return pageResult.AsQueryResult(query);
        }

        public async Task<SizeDetailDto> GetSize(Guid id)
        {
            return await Get<SizeDetailDto>(RelativeUri.SizeUri.GetSize(id));
        }

        public async Task<SizeDetailDto> CreateSize(AddSizeDto addDto)
        {
            return await Post<SizeDetailDto>(addDto, RelativeUri.SizeUri.CreateSize);
        }

        public async Task<SizeDetailDto> UpdateSize(UpdateSizeDto updateDto)
        {
            return await Post<SizeDetailDto>(updateDto, RelativeUri.SizeUri.UpdateSize);
        }

        public async Task<bool> DeleteSize(Guid id)
        {
            return await Delete(RelativeUri.SizeUri.DeleteSize(id));
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertSizes(IList<BulkUpsertDimItemDto> items)
        {
            // The body is read as a List of results and returned through the IList signature.
            return await Post<List<BulkUpsertResultDto>>(items , RelativeUri.SizeUri.BulkUpsert);
        }
        
        /// <summary>
        /// Reads the response body, then faults the returned task with a SizeRepoException carrying
        /// url, payload and body.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url , string payload)
        {
            var serialized = await GetResponseString(responseMessage);
            throw new SizeRepoException($"{url} -- {payload} -- {serialized}");
        }

        /// <summary>
        /// This override throws synchronously and carries the server messages and status code into
        /// the exception.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url = null, string payload = null)
        {
            throw new SizeRepoException(serverMessages, statusCode ,url , payload);
        }
    }
}
