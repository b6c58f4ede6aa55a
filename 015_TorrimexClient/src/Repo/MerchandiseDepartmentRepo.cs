/*
 * Wraps a remote merchandise department service in typed async calls for listing pages of
 * summaries, fetching one record by id, creating, updating, deleting and bulk upserting. Each call
 * builds a relative address from MerchandiseDepartmentUri and hands it, with any body, to the
 * inherited Get, Post or Delete helpers, which return the reply as the requested type. Both typed
 * listing methods go through the string-based query, so the count request is added in one place.
 * Failed responses come back through the two Handle overrides, which turn them into
 * MerchandiseDepartmentRepoException.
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
using Torrimex.Client.Model.Dto.BulkUpsert;
using Torrimex.Client.Model.Dto.MerchandiseDepartments;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class MerchandiseDepartmentRepo : WebRepo, IMerchandiseDepartmentRepo
    {
        /// <summary>
        /// Builds its own SimpleHttpTransferer from the connectivity service, handler factory and
        /// transfer config, and passes the service name on to the base class along with the other
        /// services.
        /// </summary>
        public MerchandiseDepartmentRepo(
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
                MerchandiseDepartmentUri.ServiceName)
        {
        }

        public async Task<PageResult<MerchandiseDepartmentSummaryDto>>
            QueryMerchandiseDepartments(string oDataQueryOptions = null)
        {
            // Get default query
            var apiQuery = MerchandiseDepartmentUri.GetMerchandiseDepartments;

            // Add query
            if (!string.IsNullOrEmpty(oDataQueryOptions))
            {
                // The options may arrive with or without a leading '?', and one is added only when
                // it is missing: "$top=10" becomes "?$top=10", while "?$top=10" is appended
                // unchanged. Null or empty options skip this block and leave the default address
                // as it is.
                if (oDataQueryOptions[0] != '?') apiQuery += "?";

                // The count check below looks for "$count" anywhere in the address, so a caller's
                // own "$count=false" is kept. Otherwise "&$count=true" or "?$count=true" is picked
                // by whether a '?' is present: "$top=10" ends as "?$top=10&$count=true", and no
                // options give "?$count=true" when the default address has no '?'.
                apiQuery += oDataQueryOptions;
            }

            // Add count (if not added already)
            if (!apiQuery.Contains("$count"))
                apiQuery += apiQuery.Contains("?") ? "&$count=true" : "?$count=true";


            // Get
            var result = await Get<PageResult<MerchandiseDepartmentSummaryDto>>(apiQuery);

            return result;
        }

        public async Task<PageResult<MerchandiseDepartmentSummaryDto>> QueryMerchandiseDepartments(IRestQuery<MerchandiseDepartmentSummaryDto> query)
        {
            // The typed query is turned into an option string by AsRestQuery and sent through the
            // string overload, so it gets the same '?' and count handling.
            var pageResult = await QueryMerchandiseDepartments(query.AsRestQuery());

            return pageResult;
        }


        public async Task<IQueryResult<MerchandiseDepartmentSummaryDto>> QueryMerchandiseDepartmentsContinuation(IRestQuery<MerchandiseDepartmentSummaryDto> query)
        {
            var pageResult = await QueryMerchandiseDepartments(query.AsRestQuery());

            // Unlike the overload above, the page is passed to AsQueryResult with the same query
            // object and returned as IQueryResult instead of the raw PageResult.
            return pageResult.AsQueryResult(query);
        }

        
        public async Task<MerchandiseDepartmentDetailDto> GetMerchandiseDepartment(Guid id)
        {
            // The id goes into the address through the URI helper, and no body is sent.
            var result = await Get<MerchandiseDepartmentDetailDto>(MerchandiseDepartmentUri.GetMerchandiseDepartment(id));
            return result;
        }

        public async Task<MerchandiseDepartmentDetailDto> CreateMerchandiseDepartment(AddMerchandiseDepartmentDto addDto)
        {
            var result = await Post<MerchandiseDepartmentDetailDto>(addDto, MerchandiseDepartmentUri.CreateMerchandiseDepartment);
            return result;
        }

        public async Task<MerchandiseDepartmentDetailDto> UpdateMerchandiseDepartment(UpdateMerchandiseDepartmentDto updateDto)
        {
            // Updates are sent with POST to a separate update address, and the reply is read back
            // as a detail record.
            var result = await Post<MerchandiseDepartmentDetailDto>(updateDto, MerchandiseDepartmentUri.UpdateMerchandiseDepartment);
            return result;
        }

        public async Task<bool> DeleteMerchandiseDepartment(Guid id)
        {
            // The boolean comes straight from the base Delete helper, and this method adds no
            // check of its own.
            var success = await Delete(MerchandiseDepartmentUri.DeleteMerchandiseDepartment(id));
            return success;
        }

        public async Task<IList<BulkUpsertResultDto>> BulkUpsertMerchandiseDepartments(IList<BulkUpsertDimItemDto> items)
        {
            // The reply is read as a concrete List of BulkUpsertResultDto and returned through the
            // IList signature.
            var result = await Post<List<BulkUpsertResultDto>>(items, MerchandiseDepartmentUri.BulkUpsert);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The raw body is read before throwing so the message can join the three parts as "url
            // -- payload -- response".
            var response = await GetResponseString(responseMessage);
            throw new MerchandiseDepartmentRepoException(url + " -- " + payload + " -- " + response);
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Throws synchronously before any Task is returned, passing the server's messages,
            // status code, address and payload to the exception.
            throw new MerchandiseDepartmentRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
