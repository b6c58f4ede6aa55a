/*
 * Brand data is read and changed on a web service through WebRepo's inherited Get, Post and
 * Delete, each sent to a relative URL from BrandUri. Queries take an OData options string, or an
 * IRestQuery that is turned into one, and ask the server for a total count when none is present.
 * Create, update and bulk upsert each send their DTO as a POST body and return the deserialised
 * reply. The two Handle overrides turn server replies into BrandRepoException.
 */
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.Brands;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.BulkUpsert;

namespace Torrimex.Client.Repo
{
    public class BrandRepo : WebRepo, IBrandRepo
    {
        public BrandRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            Contract.Config.IAuthorisedHttpTransferConfigService transferAuthorisedConfig, Contract.Config.IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo,
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig,
                serverLocationService,
                serialiser,
                BrandUri.ServiceName)
        {

        }

        #region Brand

        public async Task<PageResult<BrandSummaryDto>> QueryBrands(string oDataQueryOptions = null)
        {
            var url = BrandUri.GetBrands;

            // For a base path with no query string: "$top=10" becomes "?$top=10&$count=true", an
            // option that already starts with "?" is kept as given, and null or empty ends up as
            // just "?$count=true".
            if(!string.IsNullOrEmpty(oDataQueryOptions))
            {
                if (oDataQueryOptions[0] != '?')
                    url += "?";

                url += oDataQueryOptions;
            }

            // This is a plain substring test, so any "$count" the caller supplies, "$count=false"
            // included, is left untouched and no second count parameter is added.
            if (!url.Contains("$count"))
                url += !url.Contains("?") ? "?$count=true" : "&$count=true";

            return await Get<PageResult<BrandSummaryDto>>(url);
        }

        public async Task<PageResult<BrandSummaryDto>> QueryBrands(IRestQuery<BrandSummaryDto> query)
        {
            return await QueryBrands(query.AsRestQuery());
        }


        public async Task<IQueryResult<BrandSummaryDto>> QueryBrandsContinuation(IRestQuery<BrandSummaryDto> query)
        {
            // Works like the other overload, but the page and the query are wrapped together by
            // AsQueryResult.
            var result = await QueryBrands(query.AsRestQuery());

            return result.AsQueryResult(query);
        }

        public async Task<BrandDetailDto> GetBrand(Guid id)
        {
            var res = await Get<BrandDetailDto>(BrandUri.GetBrand(id));

            return res;
        }

        public async Task<BrandDetailDto> CreateBrand(AddBrandDto addDto)
        {
            var res = await Post<BrandDetailDto>(addDto, BrandUri.CreateBrand);

            return res;
        }

        public async Task<BrandDetailDto> UpdateBrand(UpdateBrandDto updateDto)
        {
            // Update also goes out as a POST, just to its own UpdateBrand URL, and returns the
            // updated detail.
            var res = await Post<BrandDetailDto>(updateDto, BrandUri.UpdateBrand);

            return res;
        }

        public async Task<bool> DeleteBrand(Guid id)
        {
            // The boolean comes directly from the base Delete.
            return await Delete(BrandUri.DeleteBrand(id));
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertBrands(IList<BulkUpsertDimItemDto> items)
        {
            // The whole list is sent as a single body, and the reply is read into a List that is
            // returned through the IList interface.
            var res = await Post<List<BulkUpsertResultDto>>(items, BrandUri.BulkUpsert);

            return res;
        }

        #endregion


        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            string respCont = null;

            try
            {
                // The body is read so the exception message carries url -- payload -- body, and
                // the bare throw; passes on either this exception or a read failure without
                // changing it.
                respCont = await GetResponseString(responseMessage);

                throw new BrandRepoException(url + " -- " + payload + " -- " + respCont);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url = null, string payload = null)
        {
            // Not async, so the exception carrying the server messages and status code is thrown
            // at the call itself.
            throw new BrandRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
