/*
 * Wraps the server's item search service in typed async calls: each method builds a path from
 * ItemSearchUri, sends it through the inherited Get or Post, and returns the deserialised result.
 * Every query method funnels into the string overload, which adds OData options and a count flag
 * before the GET. The two Handle overrides turn an error response into a thrown
 * ItemSearchRepoException that carries the URL and payload.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ItemSearch;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
namespace Torrimex.Client.Repo
{
    public class ItemSearchRepo : WebRepo, IItemSearchRepo
    {
        /// <summary>
        /// Builds its own SimpleHttpTransferer from the connectivity service and handler factory
        /// and hands ItemSearchUri.ServiceName to the base; the body adds nothing.
        /// </summary>
        public ItemSearchRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser)
            : base(authenticationRepo,
                    onlineConnectivityService,
                    new Contract.Http.SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
                    transferAuthorisedConfig,
                    serverLocationService,
                    serialiser,
                    ItemSearchUri.ServiceName)
        {
        }

        public async Task<PageResult<ItemSearchSummaryDto>> QueryItemSearches(string oDataQueryOptions = null)
        {
            var uri = ItemSearchUri.GetSearches;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // The leading '?' is optional in the argument: "$top=10" and "?$top=10" both
                // append "?$top=10".
                if (oDataQueryOptions[0] != '?') uri += "?";
                uri += oDataQueryOptions;
            }

            // double-check we have the count
            if (!uri.Contains("$count"))
            {
                // With options "$top=10" the URI already holds '?', so "&$count=true" follows;
                // with no options it gets "?$count=true". Any "$count" already present, even
                // "$count=false", skips this step, so the caller's setting wins.
                if (uri.Contains("?"))
                    uri += "&$count=true";
                else
                    uri += "?$count=true";
            }

            var searches = await Get<PageResult<ItemSearchSummaryDto>>(uri);

            return searches;
        }

        /// <summary>
        /// Renders the typed query as an OData string and reuses the string overload, so the count
        /// flag is added here too.
        /// </summary>
        public async Task<PageResult<ItemSearchSummaryDto>> QueryItemSearches(IRestQuery<ItemSearchSummaryDto> query)
        {
            var searches = await QueryItemSearches(query.AsRestQuery());
            return searches;
        }

        /// <summary>
        /// Fetches the page the same way, then converts it with AsQueryResult, passing along the
        /// query that produced it.
        /// </summary>
        public async Task<IQueryResult<ItemSearchSummaryDto>> QueryItemSearchesContinuation(IRestQuery<ItemSearchSummaryDto> query)
        {
            var searches = await QueryItemSearches(query.AsRestQuery());
            return searches.AsQueryResult(query);
        }

        public async Task<AddItemSearchResultDto> Create(AddItemSearchDto dto)
        {
            var uri = ItemSearchUri.Create;

            var result = await Post<AddItemSearchResultDto>(dto, uri);

            return result;
        }

        public async Task<ItemSearchDetailDto> GetItemSearch(Guid id)
        {
            var uri = ItemSearchUri.GetItemSearch(id);

            var search = await Get<ItemSearchDetailDto>(uri);

            return search;
        }

        public async Task<AddItemSearchResultDto> Update(UpdateItemSearchDto updateDto)
        {
            var uri = ItemSearchUri.Update;

            var result = await Post<AddItemSearchResultDto>(updateDto, uri);

            return result;
        }

        /// <summary>
        /// Starting a search is a GET on an id-specific URI whose body is read as a bool, unlike
        /// EndSearch, which posts a DTO.
        /// </summary>
        public async Task<bool> StartSearch(Guid id)
        {
            var uri = ItemSearchUri.StartSearch(id);

            var result = await Get<bool>(uri);

            return result;
        }

        public async Task<bool> EndSearch(ItemSearchEndDto dto)
        {
            var uri = ItemSearchUri.EndSearch;

            // The non-generic Post yields the bool directly rather than a deserialised DTO.
            var result = await Post(dto, uri);

            return result;
        }

        public async Task<ItemSearchDetailDto> FoundItems(ItemSearchFoundDto dto)
        {
            var uri = ItemSearchUri.FoundItems;

            var search = await Post<ItemSearchDetailDto>(dto, uri);

            return search;
        }

        /// <summary>
        /// Reads the raw body text and throws it as "url -- payload -- error"; this method never
        /// completes normally.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            string error = await GetResponseString(responseMessage);
            throw new ItemSearchRepoException(url + " -- " + payload + " -- " + error);
        }

        /// <summary>
        /// Not async, so the exception is thrown straight to the caller instead of being stored in
        /// a returned Task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages,
            HttpStatusCode statusCode,
            string url,
            string payload)
        {
            throw new ItemSearchRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
