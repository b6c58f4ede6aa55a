/*
 * Exposes the remote service's style endpoints through WebRepo, with every route coming from
 * RelativeUri.StyleUri. The query overloads converge on the string version, which appends the
 * OData options and requests a total count when none is given. Each CRUD and bulk call is a single
 * Get, Post or Delete. The two Handle overrides raise StyleRepoException, one from a raw response
 * and one from parsed server messages.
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
using Torrimex.Client.Model.Dto.Styles;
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
    public class StyleRepo : WebRepo, IStyleRepo
    {
        /// <summary>
        /// The transferer built here belongs to this repo instance; the style service name tells
        /// the base which service the routes belong to.
        /// </summary>
        public StyleRepo(
          IAuthenticationRepo authenticationRepo,
          ITorrimexOnlineConnectivityService onlineConnectivityService,
          IHttpClientHandlerFactory httpClientHandlerFactory,
          IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
          IServerLocationService serverLocationService,
          Melvetor.Squid.Contract.Services.ISerialiserService serialiser,
          IHttpTransfererConfig httpTransfererConfig) : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig), transferAuthorisedConfig, serverLocationService, serialiser, RelativeUri.StyleUri.ServiceName)
        {
        }

        /// <summary>
        /// For options "$filter=x" the request goes to GetStyles + "?$filter=x&amp;$count=true";
        /// with no options it becomes GetStyles + "?$count=true" unless the route already has a
        /// query string.
        /// </summary>
        public async Task<PageResult<StyleSummaryDto>> QueryStyles(string oDataQueryOptions = null)
        {
            string uri = RelativeUri.StyleUri.GetStyles;
            if (!String.IsNullOrEmpty(oDataQueryOptions))
            {
                // Options given without a leading '?' get one; options that start with '?' are
                // appended unchanged.
                if (oDataQueryOptions[0] != '?')
                    uri += "?";
                uri += oDataQueryOptions;
            }
            // The '?' check picks "&" or "?" so the count joins any query string already present.
            if (!uri.Contains("$count"))
                uri += uri.Contains("?") ? "&$count=true" : "?$count=true";
            return await Get<PageResult<StyleSummaryDto>>(uri);
        }

        public async Task<PageResult<StyleSummaryDto>> QueryStyles(IRestQuery<StyleSummaryDto> query)
        {
            return await QueryStyles(query.AsRestQuery());
        }

        public async Task<IQueryResult<StyleSummaryDto>> QueryStylesContinuation(IRestQuery<StyleSummaryDto> query)
        {
            // AsQueryResult combines the page with the original query to form the returned
            // IQueryResult.
            var pageResult = await QueryStyles(query.AsRestQuery());
            return pageResult.AsQueryResult(query);
        }

        public async Task<StyleDetailDto> GetStyle(Guid id)
        {
            return await Get<StyleDetailDto>(RelativeUri.StyleUri.GetStyle(id));
        }

        public async Task<StyleDetailDto> CreateStyle(AddStyleDto addDto)
        {
            return await Post<StyleDetailDto>(addDto, RelativeUri.StyleUri.CreateStyle);
        }

        public async Task<StyleDetailDto> UpdateStyle(UpdateStyleDto updateDto)
        {
            // Updates go out as a Post to the UpdateStyle route, just as creates do.
            return await Post<StyleDetailDto>(updateDto, RelativeUri.StyleUri.UpdateStyle);
        }

        public async Task<bool> DeleteStyle(Guid id)
        {
            return await Delete(RelativeUri.StyleUri.DeleteStyle(id));
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertStyles(IList<BulkUpsertDimItemDto> items)
        {
            return await Post<List<BulkUpsertResultDto>>(items , RelativeUri.StyleUri.BulkUpsert);
        }
        
        /// <summary>
        /// Being async, this surfaces the StyleRepoException through the returned task, with url,
        /// payload and response body in the message.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url , string payload)
        {
            var serialized = await GetResponseString(responseMessage);
            throw new StyleRepoException($"{url} -- {payload} -- {serialized}");
        }

        /// <summary>
        /// Throws directly when called, before any task is returned.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url = null, string payload = null)
        {
            throw new StyleRepoException(serverMessages, statusCode ,url , payload);
        }
    }
}
