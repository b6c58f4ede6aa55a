/*
 * Fetches a large message from the server as a string by its id, through the inherited Get on a
 * path built by LargeMessageUri. The two Handle overrides turn an error response into a thrown
 * LargeMessageRepoException, raw body text or parsed server messages alike.
 */
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Model.Uri;
using Melvetor.Squid.Contract.Services;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Repo
{
    public class LargeMessageRepo : WebRepo, ILargeMessageRepo, IWebRepoErrorHandler
    {
        /// <summary>
        /// Its parameter order differs from the sibling repos, but it wires the same pieces: a new
        /// SimpleHttpTransferer plus LargeMessageUri.ServiceName for the base.
        /// </summary>
        public LargeMessageRepo(IAuthenticationRepo authenticationRepo, IHttpClientHandlerFactory httpClientHandlerFactory, ITorrimexOnlineConnectivityService onlineConnectivityService, IAuthorisedHttpTransferConfigService transferAuthorisedConfig, IServerLocationService serverLocationService, ISerialiserService serialiser) : base(authenticationRepo, onlineConnectivityService, new Contract.Http.SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory), transferAuthorisedConfig, serverLocationService, serialiser, LargeMessageUri.ServiceName)
        {
        }

        public async Task<string> GetLargeMessage(string messageId)
        {
            var uri = LargeMessageUri.GetLargeMessage(messageId);
            // The response body is deserialised as a string and returned unchanged.
            var serverMessages = await Get<string>(uri);
            return serverMessages;
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Throws synchronously, so no Task is ever returned.
            throw new LargeMessageRepoException(serverMessages, statusCode, url, payload);
        }

        public override async Task Handle(HttpResponseMessage response, string url, string payload)
        {
            // The body text is awaited first so it can be joined into the message as "url --
            // payload -- error".
            string error = await GetResponseString(response);
            throw new LargeMessageRepoException(url + " -- " + payload + " -- " + error);
        }
    }
}
