/*
 * Wraps the remote service's size endpoints for client code. The base WebRepo's Get, Post and
 * Delete helpers do the HTTP work against routes from RelativeUri.SeasonUri. All query calls end
 * in the string overload, which builds the OData query and always asks for a total count.
 * Single-record calls send a Guid or a DTO to one route each. Both Handle overrides turn failures
 * into a SeasonRepoException.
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
using Torrimex.Client.Model.Dto.Seasons;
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
    public class SeasonRepo : WebRepo, ISeasonRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service, handler
        /// factory and transfer config, and hands the season service name to the base.
        /// </summary>
        public SeasonRepo(
          IAuthenticationRepo authenticationRepo,
          ITorrimexOnlineConnectivityService onlineConnectivityService,
          IHttpClientHandlerFactory httpClientHandlerFactory,
          IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
          IServerLocationService serverLocationService,
          Melvetor.Squid.Contract.Services.ISerialiserService serialiser,
          IHttpTransfererConfig httpTransfererConfig) : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, RelativeUri.SeasonUri.ServiceName)
        {
        }

        /// <summary>
        /// Example: options "$top=10" give GetSeasons + "?$top=10&amp;$count=true"; null or empty
        /// options give GetSeasons + "?$count=true", or "&amp;$count=true" if the route already
        /// holds a '?'.
        /// </summary>
        public async Task<PageResult<SeasonSummaryDto>> QuerySeasons(string oDataQueryOptions = null)
        {
            string uri = RelativeUri.SeasonUri.GetSeasons;
            if (!String.IsNullOrEmpty(oDataQueryOptions))
            {
                // A leading '?' is kept as given, so callers may pass the options with or without
                // it.
                if (oDataQueryOptions[0] != '?')
                    uri += "?";
                uri += oDataQueryOptions;
            }
            // This is a plain substring test, so any caller text containing "$count" leaves the
            // count setting as the caller wrote it.
            if (!uri.Contains("$count"))
                uri += uri.Contains("?") ? "&$count=true" : "?$count=true";
            return await Get<PageResult<SeasonSummaryDto>>(uri);
        }

        public async Task<PageResult<SeasonSummaryDto>> QuerySeasons(IRestQuery<SeasonSummaryDto> query)
        {
            return await QuerySeasons(query.AsRestQuery());
        }

        /// <summary>
        /// Sends the same request as the typed QuerySeasons, then pairs the page with the original
        /// query through AsQueryResult.
        /// </summary>
        public async Task<IQueryResult<SeasonSummaryDto>> QuerySeasonsContinuation(IRestQuery<SeasonSummaryDto> query)
        {
            var pageResult = await QuerySeasons(query.AsRestQuery());
            return pageResult.AsQueryResult(query);
        }

        public async Task<SeasonDetailDto> GetSeason(Guid id)
        {
            return await Get<SeasonDetailDto>(RelativeUri.SeasonUri.GetSeason(id));
        }

        public async Task<SeasonDetailDto> CreateSeason(AddSeasonDto addDto)
        {
            return await Post<SeasonDetailDto>(addDto, RelativeUri.SeasonUri.CreateSeason);
        }

        public async Task<SeasonDetailDto> UpdateSeason(UpdateSeasonDto updateDto)
        {
            return await Post<SeasonDetailDto>(updateDto, RelativeUri.SeasonUri.UpdateSeason);
        }

        public async Task<bool> DeleteSeason(Guid id)
        {
            return await Delete(RelativeUri.SeasonUri.DeleteSeason(id));
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertSeasons(IList<BulkUpsertDimItemDto> items)
        {
            return await Post<List<BulkUpsertResultDto>>(items , RelativeUri.SeasonUri.BulkUpsert);
        }
        
        /// <summary>
        /// The method is async, so the exception lands in the returned task; its message joins url,
        /// payload and response body with " -- ".
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url , string payload)
        {
            var serialized = await GetResponseString(responseMessage);
            throw new SeasonRepoException($"{url} -- {payload} -- {serialized}");
        }

        /// <summary>
        /// This overload is not async, so it throws at the call itself rather than returning a
        /// faulted task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url = null, string payload = null)
        {
            throw new SeasonRepoException(serverMessages, statusCode ,url , payload);
        }
    }
}
