/*
 * Supplier client over HTTP: builds relative URIs from SupplierUri, sends them through the
 * inherited Get, Post and Delete helpers, and returns the deserialised DTOs. Listing queries are
 * normalised so that each request asks the server for a total count. Both Handle overrides turn
 * the error details they receive into a thrown SupplierRepoException.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.Suppliers;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public class SupplierRepo : WebRepo, ISupplierRepo
    {
        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the connectivity service, handler
        /// factory and transfer config, and passes SupplierUri.ServiceName to the base as the
        /// service name.
        /// </summary>
        public SupplierRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo,
                onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig,
                serverLocationService,
                serialiser,
                SupplierUri.ServiceName)
        { }

        /// <summary>
        /// Options may arrive with or without a leading '?'. For example, "$top=10" on a base path
        /// with no '?' becomes "…?$top=10&amp;$count=true".
        /// </summary>
        public async Task<PageResult<SupplierSummaryDto>> QuerySuppliers(string oDataQueryOptions = null)
        {
            var query = SupplierUri.GetSuppliers;

            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // Only the first character is checked, so "?$filter=x" is appended unchanged.
                if (oDataQueryOptions[0] != '?')
                {
                    query += "?";
                }

                query += oDataQueryOptions;
            }

            // This is a substring test, so an option that already names $count, including
            // "$count=false", is left as given. Otherwise the separator depends on whether a query
            // string already exists.
            if (!query.Contains("$count"))
            {
                query += query.Contains("?") ? "&$count=true" : "?$count=true";
            }

            var result = await Get<PageResult<SupplierSummaryDto>>(query);
            return result;
        }

        public async Task<PageResult<SupplierSummaryDto>> QuerySuppliers(IRestQuery<SupplierSummaryDto> query)
        {
            return await QuerySuppliers(query.AsRestQuery());
        }

        /// <summary>
        /// Sends the same request as QuerySuppliers, then returns an IQueryResult built from the
        /// page and the query it answered.
        /// </summary>
        public async Task<IQueryResult<SupplierSummaryDto>> QuerySuppliersContinuation(IRestQuery<SupplierSummaryDto> query)
        {
            var response = await QuerySuppliers(query.AsRestQuery());
            return response.AsQueryResult(query);
        }

        public async Task<SupplierDetailDto> GetSupplier(Guid id)
        {
            var result = await Get<SupplierDetailDto>(SupplierUri.GetSupplier(id));
            return result;
        }

        public async Task<SupplierDetailDto> CreateSupplier(AddSupplierDto addDto)
        {
            var result = await Post<SupplierDetailDto>(addDto, SupplierUri.CreateSupplier);
            return result;
        }

        public async Task<SupplierDetailDto> UpdateSupplier(UpdateSupplierDto updateDto)
        {
            // Updates are sent as a POST to the update URI, the same verb CreateSupplier uses.
            var result = await Post<SupplierDetailDto>(updateDto, SupplierUri.UpdateSupplier);
            return result;
        }

        public async Task<bool> DeleteSupplier(Guid id)
        {
            // Returns the boolean that the base Delete helper yields for this supplier's URI.
            var result = await Delete(SupplierUri.DeleteSupplier(id));
            return result;
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertSuppliers(IList<BulkUpsertDimItemDto> items)
        {
            // Sends the whole list in one POST and returns the server's list of
            // BulkUpsertResultDto.
            var result = await Post<List<BulkUpsertResultDto>>(items, SupplierUri.BulkUpsert);
            return result;
        }

        /// <summary>
        /// Reads the response body and throws it in one message formatted "url -- payload -- body",
        /// so the failing request and its reply appear together in the exception text.
        /// </summary>
        public async override Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            var responseString = await GetResponseString(responseMessage);
            var message = $"{url} -- {payload} -- {responseString}";

            throw new SupplierRepoException(message);
        }

        /// <summary>
        /// In this variant the server messages and status code are passed to the exception
        /// constructor as separate arguments rather than joined into one string.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) =>
            throw new SupplierRepoException(serverMessages, statusCode, url, payload);
    }
}
