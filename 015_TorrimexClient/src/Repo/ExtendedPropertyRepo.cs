/*
 * Queries extended property definitions one page at a time through WebRepo's GET. WebRepo builds
 * the url, sends the current tokens after refreshing any that have expired, and reads the body as
 * a page. A non-2xx answer reaches WebRepo.IsAccepted, which passes it to one of the two Handle
 * overrides here; both throw, so a refusal never comes back as a null page.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for extended property definitions (Api/ExtendedProperties). Server refusals become ExtendedPropertyRepoExceptions.
    /// </summary>
    public class ExtendedPropertyRepo : WebRepo, IExtendedPropertyRepo
    {
        /// <summary>
        /// Path segment between the server and each relative url, e.g.
        /// {server}/Api/ExtendedProperties/GetFilteredExtendedProperties?...
        /// </summary>
        private const string ServiceName = "Api/ExtendedProperties";

        /// <summary>
        /// Each instance builds its own SimpleHttpTransferer from the handler factory and transfer
        /// config; no transferer is injected.
        /// </summary>
        public ExtendedPropertyRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// WithODataOptions appends $count=true when the options lack $count, so every query asks
        /// for a total. An accepted answer with a blank body gives null.
        /// </summary>
        public async Task<PageResult<ExtendedPropertySummaryDto>> QueryExtendedProperties(string oDataQueryOptions = null) =>
            await Get<PageResult<ExtendedPropertySummaryDto>>(WithODataOptions("GetFilteredExtendedProperties", oDataQueryOptions));

        /// <summary>
        /// IsAccepted calls this when the error body is not a JSON array of server messages. For a
        /// GET the payload is null, so the text reads "url --  -- body".
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new ExtendedPropertyRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Throws at once instead of returning a task, and the exception still leaves IsAccepted
        /// for the caller.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new ExtendedPropertyRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
