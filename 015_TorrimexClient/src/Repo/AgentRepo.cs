/*
 * Reaches the agents service for the logged-in agent's details and for heartbeats, over its own
 * SimpleHttpTransferer. Any response the server refuses ends in one of the two Handle overrides,
 * and each of them throws an AgentRepoException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Model.Dto.Agent;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Web repository for agents (Api/Agents). Server refusals become AgentRepoExceptions.
    /// </summary>
    public class AgentRepo : WebRepo, IAgentRepo
    {
        private const string ServiceName = "Api/Agents";

        /// <summary>
        /// The transferer is built here from the connectivity service, handler factory and transfer
        /// config, so each AgentRepo gets its own.
        /// </summary>
        public AgentRepo(IAuthenticationRepo authenticationRepo, ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IAuthorisedHttpTransferConfigService transferAuthorisedConfig,
            IServerLocationService serverLocationService, ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(authenticationRepo, onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                transferAuthorisedConfig, serverLocationService, serialiser, ServiceName)
        {
        }

        protected override bool SendsAgentToken => true;

        public async Task<AgentDetailDto> GetLoggedInAgent() => await Get<AgentDetailDto>("GetLoggedInAgent");

        public async Task<bool> SendHeartBeat(AgentHeartBeatDto heartBeat) => await Post(heartBeat, "SendHeartBeat");

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // The message joins the url, the sent payload and the raw response body with " -- ".
            // Because it always throws, the returned Task never completes normally.
            throw new AgentRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Keeps the server's messages, status code, url and payload on the exception's
            // properties.
            throw new AgentRepoException(serverMessages, statusCode, url, payload);
        }
    }
}
