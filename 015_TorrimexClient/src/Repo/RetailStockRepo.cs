/*
 * Reads stock data from a remote retail stock service: current stock records for a place, and the
 * latest stocktake. Both calls build an address from RetailStockUri and pass it to the inherited
 * Get helper, which returns the reply as the requested type. Errors become
 * RetailStockRepoException through the two Handle overrides, one using the raw response text and
 * one using parsed server messages.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Stocks;
using Torrimex.Client.Model.RelativeUri;
using Torrimex.Client.Model.Responses;
using Melvetor.Squid.Contract.Services;

namespace Torrimex.Client.Repo
{
    public class RetailStockRepo : WebRepo, IRetailStockRepo
    {
        /// <summary>
        /// Creates its own SimpleHttpTransferer from the connectivity service, handler factory and
        /// transfer config, and gives the base class RetailStockUri's service name.
        /// </summary>
        public RetailStockRepo(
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
                RetailStockUri.ServiceName) { }

        public async Task<IList<CurrentStockRecord>> GetCurrentStock(System.Guid placeId, bool includeSubLocations = false)
        {
            // includeSubLocations defaults to false and goes to the URI helper with the place id,
            // so one place can produce two different addresses. The list is read as a concrete
            // List behind IList.
            var result = await Get<List<CurrentStockRecord>>(RetailStockUri.GetCurrentStock(placeId, includeSubLocations));
            return result;
        }

        public async Task<StocktakeResult> GetLatestStocktake()
        {
            // Takes no input, because the address is a fixed member of RetailStockUri.
            var result = await Get<StocktakeResult>(RetailStockUri.GetLatestStocktake);
            return result;
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The response body is read before throwing and joined as "url -- payload --
            // response".
            var response = await GetResponseString(responseMessage);
            throw new RetailStockRepoException(url + " -- " + payload + " -- " + response);
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Throws synchronously with the server's messages, status code, address and payload,
            // so no Task is ever returned.
            throw new RetailStockRepoException(serverMessages, statusCode, url, payload);
        }
   }
}
