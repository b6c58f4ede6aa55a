/*
 * Typed client for the service-master endpoints, built on WebRepo: each public method picks a
 * relative path from ServiceMasterUri and hands it to an inherited Get, Post or Delete helper,
 * which returns the deserialised result. The three query methods form a chain: the IRestQuery
 * overloads convert the query to an OData option string and funnel into the string overload, so
 * every query ends up at one GET. Both Handle overrides throw ServiceMasterRepoException, so an
 * error passed to either hook never reaches the caller as a normal result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ServiceMasters;
using Torrimex.Client.Model.Query;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    /// <inheritdoc cref="IServiceMasterRepo" />
    public class ServiceMasterRepo : WebRepo, IServiceMasterRepo
    {
        private readonly ISerialiserService _serialiser;
        /// <summary>
        /// Each instance gets its own SimpleHttpTransferer, built from the same connectivity
        /// service passed to the base, and ServiceMasterUri.ServiceName tells the base which
        /// service this repo talks to.
        /// </summary>
        public ServiceMasterRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService, IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService, ISerialiserService serialiser)
            : base(authenticationRepo, onlineConnectivityService, new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig, serverLocationService, serialiser, ServiceMasterUri.ServiceName)
        {
            _serialiser = serialiser;
        }

        public async Task<PageResult<ServiceMasterSummaryDto>> QueryServices(string oDataQueryOptions = null)
        {
            var path = ServiceMasterUri.GetServiceMasters;

            // The optional OData options string is appended to the list path, so with no options
            // the plain list endpoint is requested.
            return await Get<PageResult<ServiceMasterSummaryDto>>(path.ApplyOdataQueryOptions(oDataQueryOptions));
        }

        public async Task<PageResult<ServiceMasterSummaryDto>> QueryServices(IRestQuery<ServiceMasterSummaryDto> query)
        {
            // Delegates to the string overload so both overloads share one request path.
            return await QueryServices(query.AsRestQuery());
        }

        public async Task<IQueryResult<ServiceMasterSummaryDto>> QueryServicesContinuation(IRestQuery<ServiceMasterSummaryDto> query)
        {
            // The original query is handed to AsQueryResult together with the fetched page, so the
            // result is built from both.
            return (await QueryServices(query.AsRestQuery())).AsQueryResult(query);
        }

        public async Task<ServiceMasterDetailDto> CreateService(AddServiceMasterDto dto)
        {
            var path = ServiceMasterUri.CreateServiceMaster;

            return await Post<ServiceMasterDetailDto>(dto, path);
        }

        public async Task<ServiceMasterDetailDto> UpdateService(UpdateServiceMasterDto dto)
        {
            var path = ServiceMasterUri.UpdateServiceMaster;

            // Update uses POST on its own path, with the same response type as create.
            return await Post<ServiceMasterDetailDto>(dto, path);
        }

        public async Task<ServiceMasterDetailDto> GetDetail(Guid id)
        {
            var path = ServiceMasterUri.GetDetail(id);

            return await Get<ServiceMasterDetailDto>(path);
        }

        public async Task<List<Guid>> GetDeletedServices(long? deletedOnOrAfter)
        {
            // A null cut-off is passed straight to the URI builder, which decides how the path
            // looks without it.
            var path = ServiceMasterUri.GetDeletedServices(deletedOnOrAfter);

            return await Get<List<Guid>>(path);
        }


        public async Task<bool> Delete(Guid id)
        {
            var path = ServiceMasterUri.Delete(id);

            // This resolves to the inherited path-based Delete, not a recursive call, because the
            // argument is a path rather than a Guid.
            return await Delete(path);
        }


        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Rethrows the server's structured messages with status, URL and payload attached.
            throw new ServiceMasterRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            var msg = await GetResponseString(response);
            // Reads the raw response body and folds URL, payload and body into one message.
            throw new ServiceMasterRepoException($"{url} -- {payload} -- {msg}");
        }
    }
}
