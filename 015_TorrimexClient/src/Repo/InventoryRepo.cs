/*
 * Reads single inventory records from the server and turns every refusal into an
 * InventoryException. The constructor builds its own SimpleHttpTransferer from the connectivity
 * service, handler factory and transfer config, and passes it with the Api/Inventories service
 * name to the WebRepo base. GetInventory then only supplies a relative route to the inherited Get.
 * The two Handle overrides replace the base behaviour with a throw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model.Dto.Inventory;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for inventories (Api/Inventories). Server refusals become InventoryExceptions.
    /// </summary>
    public class InventoryRepo : WebRepo, IInventoryRepo
    {
        /// <summary>
        /// Service name given to the WebRepo base constructor. The relative routes passed to Get
        /// are paired with it.
        /// </summary>
        private const string ServiceName = "Api/Inventories";

        public InventoryRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// The Guid is formatted in its default hyphenated form, e.g.
        /// GetInventory/0f8fad5b-d9cb-469f-a165-70867728950e.
        /// </summary>
        public async Task<InventoryDetailDto> GetInventory(Guid id) => await Get<InventoryDetailDto>($"GetInventory/{id}");

        /// <summary>
        /// The response body is read before the throw, so the exception appears only when the
        /// returned task is awaited. The message joins the url, the payload and the body with " --
        /// ".
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new InventoryException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// This override is not async, so the throw happens during the call itself and no Task is
        /// ever returned. The parsed server messages and status code are passed straight to the
        /// exception constructor.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new InventoryException(serverMessages, statusCode, url, payload);
        }
    }
}
