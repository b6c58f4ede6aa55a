/*
 * Fetches the details of the logged-in user from Api/Users, which is the only read this repository
 * offers. Refusals become a UserRepoException through the two Handle overrides, and both always
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model.Dto.Users;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for users (Api/Users). Server refusals become UserRepoExceptions.
    /// </summary>
    public class UserRepo : WebRepo, IUserRepo
    {
        private const string ServiceName = "Api/Users";

        /// <summary>
        /// Builds its own transferer; ServiceName makes the path resolve under Api/Users.
        /// </summary>
        public UserRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        /// <summary>
        /// No id is sent, so the server decides which user comes back.
        /// </summary>
        public async Task<UserDetailDto> GetLoggedInUser() => await Get<UserDetailDto>("GetLoggedInUser");

        /// <summary>
        /// Used for refusals without structured messages: the URL, payload and response body are
        /// joined by " -- " into the exception text.
        /// </summary>
        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new UserRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Keeps the server's messages and status code in the exception instead of flattening them
        /// to text.
        /// </summary>
        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new UserRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
