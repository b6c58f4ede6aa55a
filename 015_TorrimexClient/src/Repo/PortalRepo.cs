/*
 * Sends portal status updates to the server and does nothing else. UpdatePortalStatus posts a
 * PortalStatusDto to the UpdatePortalStatus route through the inherited Post, which yields only a
 * bool. The constructor gives WebRepo its own SimpleHttpTransferer and the Api/Portals service
 * name. Refusals surface through the Handle overrides as PortalRepoException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model.Dto.Portals;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for portals (Api/Portals). Server refusals become PortalRepoExceptions.
    /// </summary>
    public class PortalRepo : WebRepo, IPortalRepo
    {
        private const string ServiceName = "Api/Portals";

        /// <summary>
        /// Builds a private SimpleHttpTransferer for this repository from the injected connectivity
        /// service, handler factory and transfer config.
        /// </summary>
        public PortalRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// The non-generic Post is used, so no response body is deserialised.
        /// </summary>
        public async Task<bool> UpdatePortalStatus(PortalStatusDto statusDto) => await Post(statusDto, "UpdatePortalStatus");

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The response body is read before throwing, so the exception surfaces when the task
            // is awaited. Its text joins url, payload and body with " -- ".
            throw new PortalRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Not async: callers see the PortalRepoException at the call rather than through a
            // faulted task.
            throw new PortalRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
