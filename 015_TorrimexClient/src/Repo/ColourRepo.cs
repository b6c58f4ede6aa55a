/*
 * Client for the colour endpoints, built the same way as the other dimension repos. Queries,
 * single-item CRUD and bulk upsert take their relative URLs from ColourUri and call the inherited
 * HTTP helpers, which return DTOs. The query-object overloads reduce the query to OData text and
 * call the string overload, which adds $count when it is missing. Failed responses end in
 * ColourRepoException through the two Handle overrides.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Colours;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class ColourRepo : WebRepo, IColourRepo
    {
        /// <summary>
        /// A fresh SimpleHttpTransferer is created per repo instance, and ColourUri.ServiceName is
        /// handed to the base class.
        /// </summary>
        public ColourRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService,
            ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, ColourUri.ServiceName)
        {
        }

        #region Query

        public async Task<PageResult<ColourSummaryDto>> QueryColours(string oDataQueryOptions = null)
        {
            var url = ColourUri.GetColours;

            // With no options the bare colour list URL is used. Otherwise a '?' is inserted unless
            // the options already start with one, e.g. "$filter=x" gives GetColours +
            // "?$filter=x".
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                {
                    url += "?";
                }

                url += oDataQueryOptions;
            }


            // Any occurrence of "$count" suppresses this step. Otherwise "$count=true" is appended
            // with '&' when a '?' is already present, or with '?' when it is not: a bare URL
            // becomes GetColours + "?$count=true".
            if (!url.Contains("$count"))
            {
                url += url.Contains("?") ? "&$count=true" : "?$count=true";
            }

            var result = await Get<PageResult<ColourSummaryDto>>(url);

            return result;
        }

        /// <summary>
        /// Converts the query object with AsRestQuery and delegates, so its text goes through the
        /// same '?' and $count rules.
        /// </summary>
        public async Task<PageResult<ColourSummaryDto>> QueryColours(IRestQuery<ColourSummaryDto> query)
        {
            var returnVal = await QueryColours(query.AsRestQuery());

            return returnVal;
        }

        public async Task<IQueryResult<ColourSummaryDto>> QueryColoursContinuation(IRestQuery<ColourSummaryDto> query)
        {
            var pageResult = await QueryColours(query.AsRestQuery());
            // The page result is wrapped with the query that produced it by AsQueryResult.
            var returnVal = pageResult.AsQueryResult<ColourSummaryDto>(query);

            return returnVal;
        }

        #endregion

        #region CRUD

        public async Task<ColourDetailDto> GetColour(Guid id)
        {
            var url = ColourUri.GetColour(id);
            var dto = await Get<ColourDetailDto>(url);

            return dto;
        }

        public async Task<ColourDetailDto> CreateColour(AddColourDto addDto)
        {
            var url = ColourUri.CreateColour;
            var dto = await Post<ColourDetailDto>(addDto, url);

            return dto;
        }

        public async Task<ColourDetailDto> UpdateColour(UpdateColourDto updateDto)
        {
            var url = ColourUri.UpdateColour;
            // Uses Post against a URL with no id, so the colour being changed is identified only
            // by the DTO.
            var dto = await Post<ColourDetailDto>(updateDto, url);

            return dto;
        }

        public async Task<bool> DeleteColour(Guid id)
        {
            var url = ColourUri.DeleteColour(id);
            var result = await Delete(url);

            return result;
        }

        public async Task<System.Collections.Generic.IList<BulkUpsertResultDto>> BulkUpsertColours(
            System.Collections.Generic.IList<BulkUpsertDimItemDto> items)
        {
            // All items are sent in a single POST, and the response is deserialised as a List of
            // results.
            var resultDtos = await Post<System.Collections.Generic.List<BulkUpsertResultDto>>(items, ColourUri.BulkUpsert);
            return resultDtos;
        }

        #endregion

        #region IWebRepoErrorHandler

        /// <inheritdoc />
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The server body is awaited and included in the message as url -- payload --
            // response, so the task always completes faulted.
            var serverResponse = await GetResponseString(responseMessage);
            throw new ColourRepoException(url + " -- " + payload + " -- " + serverResponse);
        }

        /// <inheritdoc />
        public override Task Handle(System.Collections.Generic.IEnumerable<CustomResponseMessage> serverMessages,
            System.Net.HttpStatusCode statusCode,
            string url,
            string payload)
        {
            // Because the method is not async, the throw happens during the call itself, not when
            // the returned task is awaited.
            throw new ColourRepoException(serverMessages, statusCode, url, payload);
        }

        #endregion
    }
}
