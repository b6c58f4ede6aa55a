/*
 * Gives typed async access to a remote product family service for paged listing, single fetch,
 * create, update, two forms of delete, reading a family's SKUs in summary or detailed form,
 * assigning SKUs and updating a family's SKUs. Addresses come from ProductFamilyUri and are sent
 * through the inherited Get, Post and Delete helpers. Every await uses ConfigureAwait(false), so
 * continuations do not resume on a captured synchronisation context. Both typed listing methods go
 * through the string-based query, which appends the options and a count request. Failures come
 * back as ProductFamilyRepoException through the two Handle overrides.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ProductFamilies;
using Torrimex.Client.Model.Dto.Skus;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class ProductFamilyRepo : WebRepo, IProductFamilyRepo
    {
        /// <summary>
        /// Creates a dedicated SimpleHttpTransferer from the connectivity service, handler factory
        /// and transfer config, and passes ProductFamilyUri's service name to the base class.
        /// </summary>
        public ProductFamilyRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            IHttpTransfererConfig httpTransfererConfig)
            : base(
                authenticationRepo,
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig,
                serverLocationService,
                serialiser,
                ProductFamilyUri.ServiceName) { }
        public async Task<PageResult<ProductFamilySummaryDto>>
            QueryProductFamilies(string oDataQueryOptions = null)
        {
            // Get default query
            var apiQuery = ProductFamilyUri.GetFamilies;

            // Add query
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // A '?' is added only when the options lack one, so "$skip=20" becomes "?$skip=20"
                // and "?$skip=20" is appended as given. Null or empty options leave the default
                // address untouched.
                if (oDataQueryOptions[0] != '?') apiQuery += "?";

                // Any "$count" already in the address stops a second one from being added.
                // Otherwise "&$count=true" is used when a '?' is present and "?$count=true" when
                // it is not, so "$skip=20" ends as "?$skip=20&$count=true".
                apiQuery += oDataQueryOptions;
            }

            // Add count (if not added already)
            if (!apiQuery.Contains("$count"))
                apiQuery += apiQuery.Contains("?") ? "&$count=true" : "?$count=true";


            // Get
            var result = await Get<PageResult<ProductFamilySummaryDto>>(apiQuery).ConfigureAwait(false);

            return result;
        }

        public async Task<PageResult<ProductFamilySummaryDto>> QueryProductFamilies(IRestQuery<ProductFamilySummaryDto> query)
        {
            // The typed query is flattened by AsRestQuery and sent through the string overload, so
            // it gets the same '?' and count rules.
            var pageResult = await QueryProductFamilies(query.AsRestQuery()).ConfigureAwait(false);

            return pageResult;
        }


        public async Task<IQueryResult<ProductFamilySummaryDto>> QueryProductFamiliesContinuation(IRestQuery<ProductFamilySummaryDto> query)
        {
            var pageResult = await QueryProductFamilies(query.AsRestQuery()).ConfigureAwait(false);

            // The same page fetch as above, but the page is passed to AsQueryResult with the
            // original query and returned as IQueryResult.
            return pageResult.AsQueryResult(query);
        }

        public async Task<ProductFamilyDetailDto> GetProductFamily(Guid id)
        {
            var result = await Get<ProductFamilyDetailDto>(ProductFamilyUri.GetFamily(id)).ConfigureAwait(false);
            return result;
        }

        public async Task<ProductFamilyDetailDto> CreateProductFamily(AddProductFamilyDto addDto)
        {
            var result = await Post<ProductFamilyDetailDto>(addDto, ProductFamilyUri.CreateFamily).ConfigureAwait(false);
            return result;
        }

        public async Task<ProductFamilyDetailDto> UpdateProductFamily(UpdateProductFamilyDto updateDto)
        {
            // Updates go by POST to their own address, and the reply is read back as the family's
            // detail record.
            var result = await Post<ProductFamilyDetailDto>(updateDto, ProductFamilyUri.UpdateFamily).ConfigureAwait(false);
            return result;
        }

        public async Task<bool> DeleteProductFamily(Guid id)
        {
            var success = await Delete(ProductFamilyUri.DeleteFamily(id)).ConfigureAwait(false);
            return success;
        }

        public async Task<bool> DeleteProductFamily(Guid id, bool unlink)
        {
            // The unlink flag is passed to the URI helper, so this overload and the one above
            // build different addresses for the same id. Both return the base Delete's boolean.
            var success = await Delete(ProductFamilyUri.DeleteFamily(id, unlink)).ConfigureAwait(false);
            return success;
        }

        public async Task<IList<SkuSummaryDto>> GetFamilySkus(Guid id)
        {
            // Reads the family's SKUs from the summary address as a concrete List of
            // SkuSummaryDto, while GetFamilySkusDetailed reads SkuDetailDto from a separate
            // address.
            var result = await Get<List<SkuSummaryDto>>(ProductFamilyUri.GetFamilySkus(id)).ConfigureAwait(false);
            return result;
        }        
        
        public async Task<IList<SkuDetailDto>> GetFamilySkusDetailed(Guid id)
        {
            var result = await Get<List<SkuDetailDto>>(ProductFamilyUri.GetFamilySkusDetailed(id)).ConfigureAwait(false);
            return result;
        }

        public async Task<bool> AssignSkus(AssignSkusToFamilyDto assignDto)
        {
            // Uses the non-generic Post, so only a success flag comes back and no reply body is
            // returned.
            var success = await Post(assignDto, ProductFamilyUri.AssignSkus).ConfigureAwait(false);
            return success;
        }

        public async Task<UpdateProductFamilySkusResultDto> UpdateFamilySkus(UpdateProductFamilySkusDto updateDto)
        {
            // Unlike AssignSkus, this reads the reply back as an UpdateProductFamilySkusResultDto.
            var result = await Post<UpdateProductFamilySkusResultDto>(updateDto, ProductFamilyUri.UpdateFamilySkus).ConfigureAwait(false);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The response text is read first so the exception message can read "url -- payload --
            // response".
            var response = await GetResponseString(responseMessage).ConfigureAwait(false);
            throw new ProductFamilyRepoException(url + " -- " + payload + " -- " + response);
        }

        public override Task Handle(
            IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Throws synchronously instead of returning a faulted Task, passing the parsed server
            // messages and status code along.
            throw new ProductFamilyRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
