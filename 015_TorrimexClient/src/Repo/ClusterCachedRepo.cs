/*
 * Sends cluster records to the portal service and queues any that fail in a cluster cache so they
 * can be flushed later. ProcessCluster goes through the inherited cached Post with the
 * ProcessCluster endpoint. FlushCache resends what the cache holds and drops the entries that get
 * a non-null response. Both error handlers turn a failed exchange into a PortalRepoException.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Cache;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Portals.Clusters;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Repo
{
    public class ClusterCachedRepo : CachedWebRepo, IClusterRepo
    {
        /// <summary>
        /// ProcessCluster fills this cache and FlushCache drains it.
        /// </summary>
        private readonly ICache<ClusterDto> _clusterCache;
        /// <summary>
        /// Builds its own SimpleHttpTransferer from the handler factory and fixes the service name
        /// to the portal's.
        /// </summary>
        public ClusterCachedRepo(
            IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory,
            IAuthorisedHttpTransferConfigService authorisedConfigService,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            ICache<ClusterDto> clusterCache,
            ILogOuttputer logOuttputer) : base(authenticationRepo, 
            onlineConnectivityService,
            new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory),
            authorisedConfigService,
            serverLocationService,
            serialiser,
            logOuttputer,
            PortalUri.ServiceName)
        {
            _clusterCache = clusterCache;
        }

        public async Task<ICachedResponse<ClusterResponseDto>> ProcessCluster(ClusterDto cluster)
            => await Post<ClusterResponseDto, ClusterDto>(cluster, PortalUri.ProcessCluster, _clusterCache);

        public async Task<IList<ICachedResponse<ClusterResponseDto>>> FlushCache(int? amount = null)
            => await PostCache<ClusterResponseDto, ClusterDto>(_clusterCache, amount);

        /// <summary>
        /// An expression-bodied throw in a method that is not async raises the exception at the
        /// call itself, rather than returning a faulted Task.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
            => throw new PortalRepoException(serverMessages, statusCode, url, payload);

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The body is read before throwing so the message holds the url, payload and server
            // content joined by " -- ".
            var content = await GetResponseString(response);
            throw new PortalRepoException($"{url} -- {payload} -- {content}");
        }
    }
}
