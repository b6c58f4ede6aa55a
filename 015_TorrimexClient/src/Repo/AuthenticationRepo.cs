/*
 * Logs users and agents in, refreshes logins, registers users and runs single sign-on against the
 * authentication service. Every login path goes through PostLogin. That method serialises the DTO,
 * posts it to a route under the service and reads a login response from either a success or a 401.
 * Single sign-on first gets a handshake token from SsoRepo and then posts it as an external login.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Authentication;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Logs users and agents in on the server (Api/Authentication). A refused login comes back as
    /// an unsuccessful response with the server's reasons in Messages.
    /// </summary>
    public class AuthenticationRepo : WebRepo, IAuthenticationRepo
    {
        private const string ServiceName = "Api/Authentication";
        private const string LoginRoute = "Login";
        private const string AgentLoginRoute = "AgentLogin";
        /// <summary>
        /// Used by both RefreshLogin and RefreshAgentLogin, so user and agent refreshes reach the
        /// same route.
        /// </summary>
        private const string RefreshRoute = "Refresh";
        private const string RegisterRoute = "Register";
        private const string ExternalLoginRoute = "ExternalLogin";

        /// <summary>
        /// Unlike the other repos, the base gets no authentication repo and no authorised transfer
        /// config, because this repo is what produces the tokens.
        /// </summary>
        public AuthenticationRepo(ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IServerLocationService serverLocationService,
            ISerialiserService serialiser, IHttpTransfererConfig httpTransfererConfig)
            : base(onlineConnectivityService,
                new SimpleHttpTransferer(onlineConnectivityService, httpClientHandlerFactory, httpTransfererConfig),
                serverLocationService, serialiser, ServiceName)
        {
        }

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> Login(string usernameOrEmail, string password) =>
            PostLogin(new UserLoginDto { Username = usernameOrEmail, Password = password }, LoginRoute);

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> Login(ILoginCredentialsProvider credentials) =>
            Login(credentials.UserName, credentials.Password);

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> RefreshLogin(string refreshToken) =>
            PostLogin(new RefreshLoginDto(refreshToken), RefreshRoute);

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> AgentLogin(AgentLoginDto agentLoginDto) =>
            PostLogin(agentLoginDto, AgentLoginRoute);

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> AgentLogin(string hardwareKey) =>
            AgentLogin(new AgentLoginDto(hardwareKey));

        /// <inheritdoc />
        public Task<AuthenticationResponseDto> RefreshAgentLogin(string refreshToken) =>
            PostLogin(new RefreshLoginDto(refreshToken), RefreshRoute);

        /// <summary>
        /// Gets a handshake token with the Windows credentials, then exchanges it for tokens.
        /// </summary>
        public async Task<AuthenticationResponseDto> SsoLogin()
        {
            // A fresh SsoRepo is built on each call, sharing this repo's connectivity, server
            // location and serialiser services.
            var sso = await new SsoRepo(_onlineConnectivityService, _serverLocationService, _serialiserService).SsoLogin();
            if (sso == null || !sso.IsAuthenticated)
            {
                // A missing or unauthenticated handshake yields an empty response carrying a
                // message rather than an exception, so callers handle it like a refused login.
                var failed = new AuthenticationResponseDto();
                failed.Messages.Add("Single sign-on failed");
                return failed;
            }

            // The handshake token goes in as Code with provider "Sso" on the ExternalLogin route.
            return await PostLogin(new ExternalLoginDto { Code = sso.HandshakeToken, Provider = "Sso" }, ExternalLoginRoute);
        }

        /// <inheritdoc />
        public async Task<bool> Register(RegistrationDto registrationDto)
        {
            return await Post<bool>(registrationDto, RegisterRoute);
        }

        /// <summary>
        /// Posts a login; a 2xx or 401 answer holding a login response is returned as it is, any
        /// other refusal throws an AuthenticationRepoException.
        /// </summary>
        private async Task<AuthenticationResponseDto> PostLogin(object dto, string route)
        {
            // Serialised once so the same string is both sent and, if nothing usable comes back,
            // handed to IsAccepted.
            var payload = _serialiserService.Serialise(dto);
            using (var response = await GetResponse(HttpMethod.Post, route, payload))
            {
                AuthenticationResponseDto result = null;
                // For example, a 401 whose body deserialises is returned to the caller as is. A
                // 500 is never deserialised, so result stays null.
                if (response.IsSuccessStatusCode || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    try
                    {
                        result = _serialiserService.Deserialise<AuthenticationResponseDto>(await GetResponseString(response));
                    }
                    catch (Exception)
                    {
                        // A body that fails to deserialise counts as no login response.
                        result = null;
                    }
                }

                if (result == null)
                {
                    // Only reached without a usable response; the base IsAccepted check gets the
                    // response and payload, and if it returns, null is returned.
                    await IsAccepted(response, payload);
                }

                // The using block disposes the response after the result has been read.
                return result;
            }
        }

        public override async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            // Unlike AgentRepo, the message holds only the url and the response body; the payload,
            // which carries the credentials on a login, is left out.
            throw new AuthenticationRepoException(url + " -- " + await GetResponseString(responseMessage));
        }

        public override Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            // Passes null for the payload, so the exception's Payload property is null.
            throw new AuthenticationRepoException(serverMessages, statusCode, url, null);
        }
    }
}
