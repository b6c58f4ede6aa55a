using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Services;
using Torrimex.Client.Authentication;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.ErrorHandlers;
using Torrimex.Client.Contract.Http;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Repo.Base;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.Exceptions;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Authentication;
using Torrimex.Client.Model.Responses;
using Torrimex.Client.Service;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// Base of the repos that talk to the Torrimex server. A request goes to
    /// {server}/{service name}/{relative url}, the server coming from the IServerLocationService.
    /// Authenticated repos send the user's (else the agent's) token and refresh a token that has
    /// expired before sending. A refused request is handed to the repo's Handle overrides, which
    /// throw the repo's own exception.
    /// </summary>
    public abstract class WebRepo : IBaseWebRepo, IWebRepoErrorHandler
    {
        private static readonly SemaphoreSlim _refreshLock = new SemaphoreSlim(1, 1);

        protected readonly IAuthenticationRepo _authenticationRepo;
        protected readonly ITorrimexOnlineConnectivityService _onlineConnectivityService;
        protected readonly IHttpTransferer _transferer;
        protected readonly IAuthorisedHttpTransferConfigService _authorisedConfigService;
        protected readonly IServerLocationService _serverLocationService;
        protected readonly ISerialiserService _serialiserService;
        protected readonly string _serviceName;

        /// <summary>
        /// Creates a repo whose requests carry the logged-in user's or agent's token.
        /// </summary>
        protected WebRepo(IAuthenticationRepo authenticationRepo,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpTransferer transferer,
            IAuthorisedHttpTransferConfigService authorisedConfigService,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            string serviceName)
        {
            _authenticationRepo = authenticationRepo;
            _onlineConnectivityService = onlineConnectivityService;
            _transferer = transferer;
            _authorisedConfigService = authorisedConfigService;
            _serverLocationService = serverLocationService;
            _serialiserService = serialiser;
            _serviceName = serviceName;
        }

        /// <summary>
        /// Creates a repo whose requests carry no token (logins, single sign-on).
        /// </summary>
        protected WebRepo(ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpTransferer transferer,
            IServerLocationService serverLocationService,
            ISerialiserService serialiser,
            string serviceName)
            : this(null, onlineConnectivityService, transferer, null, serverLocationService, serialiser, serviceName)
        {
        }

        /// <summary>
        /// True in the repo of the agent's own calls: they carry the agent's token even while a
        /// user is logged in.
        /// </summary>
        protected virtual bool SendsAgentToken => false;

        #region IBaseWebRepo

        /// <inheritdoc />
        public bool IsAuthenticated => _authorisedConfigService?.GetTokenGroup()?.IsLoggedIn == true;

        /// <inheritdoc />
        public bool IsUserAuthenticated => _authorisedConfigService?.GetTokenGroup()?.IsUserLoggedIn == true;

        /// <inheritdoc />
        public bool IsAgentAuthenticated => _authorisedConfigService?.GetTokenGroup()?.IsAgentLoggedIn == true;

        /// <inheritdoc />
        public bool IsOnline => _onlineConnectivityService?.IsDeviceOnline() == true;

        /// <inheritdoc />
        public bool IsForcedOffline => _onlineConnectivityService?.IsForcedOffline() == true;

        /// <inheritdoc />
        public Guid? OrganisationId => _authorisedConfigService?.GetOrganisationId();

        /// <inheritdoc />
        public Guid? LoggedInUserId => _authorisedConfigService?.GetLoggedInUserId();

        /// <inheritdoc />
        public Guid? LoggedInAgentId => _authorisedConfigService?.GetLoggedInAgentId();

        #endregion

        #region IWebRepoErrorHandler

        /// <summary>
        /// Handles a refused request whose body holds no server messages.
        /// </summary>
        public virtual async Task Handle(HttpResponseMessage responseMessage, string url, string payload)
        {
            throw new WebRepoException(url + " -- " + payload + " -- " + await GetResponseString(responseMessage));
        }

        /// <summary>
        /// Handles a refused request with the messages the server sent.
        /// </summary>
        public virtual Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
        {
            throw new WebRepoException(serverMessages, statusCode, url, payload);
        }

        #endregion

        #region Requests

        /// <summary>
        /// GETs the relative url and reads the answer as T.
        /// </summary>
        protected async Task<T> Get<T>(string relativeUrl)
        {
            using (var response = await GetResponse(HttpMethod.Get, relativeUrl))
            {
                return await ReadResponse<T>(response, null);
            }
        }

        /// <summary>
        /// POSTs the data as JSON and reads the answer as T.
        /// </summary>
        protected async Task<T> Post<T>(object data, string relativeUrl)
        {
            var payload = _serialiserService.Serialise(data);
            using (var response = await GetResponse(HttpMethod.Post, relativeUrl, payload))
            {
                return await ReadResponse<T>(response, payload);
            }
        }

        /// <summary>
        /// POSTs the data as JSON; true when the server accepted it.
        /// </summary>
        protected async Task<bool> Post(object data, string relativeUrl)
        {
            var payload = _serialiserService.Serialise(data);
            using (var response = await GetResponse(HttpMethod.Post, relativeUrl, payload))
            {
                return await IsAccepted(response, payload);
            }
        }

        /// <summary>
        /// DELETEs the relative url; true when the server accepted it (or the answer it gives).
        /// </summary>
        protected async Task<bool> Delete(string relativeUrl)
        {
            using (var response = await GetResponse(HttpMethod.Delete, relativeUrl))
            {
                if (!await IsAccepted(response, null))
                {
                    return false;
                }

                var body = await GetResponseString(response);
                return !bool.TryParse(body?.Trim(), out var result) || result;
            }
        }

        /// <summary>
        /// DELETEs the relative url and reads the answer as T.
        /// </summary>
        protected async Task<T> Delete<T>(string relativeUrl)
        {
            using (var response = await GetResponse(HttpMethod.Delete, relativeUrl))
            {
                return await ReadResponse<T>(response, null);
            }
        }

        /// <summary>
        /// Downloads the answer of the relative url into filePath/fileName (GET, or POST of the
        /// payload when one is given). Without a file name the server's name is used.
        /// </summary>
        protected async Task<bool> Download(string filePath, string fileName, string relativeUrl, object payloadData = null)
        {
            var payload = payloadData == null ? null : _serialiserService.Serialise(payloadData);
            var method = payloadData == null ? HttpMethod.Get : HttpMethod.Post;
            using (var response = await GetResponse(method, relativeUrl, payload))
            {
                if (!await IsAccepted(response, payload))
                {
                    return false;
                }

                if (string.IsNullOrEmpty(fileName))
                {
                    var disposition = response.Content.Headers.ContentDisposition;
                    fileName = (disposition?.FileNameStar ?? disposition?.FileName)?.Trim('"');
                    if (string.IsNullOrEmpty(fileName))
                    {
                        fileName = Path.GetFileName(relativeUrl.Split('?')[0]);
                    }
                }

                Directory.CreateDirectory(filePath);
                return await response.Content.ReadAsFileAsync(Path.Combine(filePath, fileName), true);
            }
        }

        /// <summary>
        /// Uploads media as a multipart form: the DTO's fields, and the file when a stream is given.
        /// </summary>
        protected async Task<bool> UploadMediaAsync(UploadMediaDto mediaDto, Stream inputStream, string fullFilePath, string relativeUrl)
        {
            var tokens = await GetFreshTokensAsync();
            using (var content = new MultipartFormDataContent())
            {
                foreach (var property in mediaDto.GetType().GetProperties().Where(p => p.CanRead))
                {
                    var value = property.GetValue(mediaDto);
                    if (value != null)
                    {
                        content.Add(new StringContent(value.ToString()), property.Name);
                    }
                }

                if (inputStream != null)
                {
                    content.Add(new StreamContent(inputStream), "file", Path.GetFileName(fullFilePath ?? "file"));
                }

                var url = await BuildUrlAsync(relativeUrl);
                using (var response = await _transferer.PostMultipartFormData(url, content,
                           tokens?.UserTokens?.Token, null, tokens?.AgentTokens?.Token))
                {
                    return await IsAccepted(response, null);
                }
            }
        }

        /// <summary>
        /// Sends a request with the current tokens and returns the raw response; the caller
        /// disposes it.
        /// </summary>
        protected async Task<HttpResponseMessage> GetResponse(HttpMethod method, string relativeUrl, string content = null)
        {
            var tokens = await GetFreshTokensAsync();
            var url = await BuildUrlAsync(relativeUrl);
            return await _transferer.GetResponse(method, url, content, SendsAgentToken ? null : tokens?.UserTokens?.Token, null, tokens?.AgentTokens?.Token);
        }

        /// <summary>
        /// Reads a response body as a string; null when there is none.
        /// </summary>
        protected static async Task<string> GetResponseString(HttpResponseMessage responseMessage)
        {
            if (responseMessage?.Content == null)
            {
                return null;
            }

            return await responseMessage.Content.ReadAsStringAsync();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The absolute url of a relative one under this repo's service.
        /// </summary>
        protected async Task<string> BuildUrlAsync(string relativeUrl)
        {
            var server = (await _serverLocationService.GetServerLocationAsync() ?? string.Empty).TrimEnd('/');
            return $"{server}/{_serviceName}/{relativeUrl}";
        }

        /// <summary>
        /// A list route with the OData options appended and a total count always asked for, e.g.
        /// ("GetFilteredItems", "$top=10") gives "GetFilteredItems?$top=10&amp;$count=true".
        /// </summary>
        protected static string WithODataOptions(string route, string oDataQueryOptions)
        {
            var url = route.ApplyOdataQueryOptions(oDataQueryOptions);
            if (!url.Contains("$count"))
            {
                url += url.Contains("?") ? "&$count=true" : "?$count=true";
            }

            return url;
        }

        /// <summary>
        /// A deleted-entities route for a point in time; no time gives the segment "null".
        /// </summary>
        protected static string DeletedSince(string route, long? deletedOnOrAfter) =>
            $"{route}/{(deletedOnOrAfter.HasValue ? deletedOnOrAfter.ToString() : "null")}";

        /// <summary>
        /// A with-property route: the name, value and comparison as escaped query parameters.
        /// </summary>
        protected static string WithProperty(string route, string propertyName, string propertyValue, string comparison = null) =>
            $"{route}?propertyName={Uri.EscapeDataString(propertyName ?? string.Empty)}&propertyValue={Uri.EscapeDataString(propertyValue ?? string.Empty)}"
            + (comparison == null ? string.Empty : $"&comparison={comparison}");

        private async Task<T> ReadResponse<T>(HttpResponseMessage response, string payload)
        {
            if (!await IsAccepted(response, payload))
            {
                return default(T);
            }

            var body = await GetResponseString(response);
            return string.IsNullOrWhiteSpace(body) ? default(T) : _serialiserService.Deserialise<T>(body);
        }

        /// <summary>
        /// True for a 2xx answer; otherwise the refusal goes to the Handle overrides (which throw)
        /// and false is returned if they do not.
        /// </summary>
        protected async Task<bool> IsAccepted(HttpResponseMessage response, string payload)
        {
            if (response.IsSuccessStatusCode)
            {
                return true;
            }

            var url = response.RequestMessage?.RequestUri?.ToString();
            var messages = ReadServerMessages(await GetResponseString(response));
            if (messages != null)
            {
                await Handle(messages, response.StatusCode, url, payload);
            }
            else
            {
                await Handle(response, url, payload);
            }

            return false;
        }

        private List<CustomResponseMessage> ReadServerMessages(string body)
        {
            try
            {
                return body != null && body.TrimStart().StartsWith("[")
                    ? _serialiserService.Deserialise<List<CustomResponseMessage>>(body)
                    : null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The current tokens, refreshing first any user or agent token that has expired.
        /// </summary>
        private async Task<AuthenticatedTokenPair> GetFreshTokensAsync()
        {
            if (_authorisedConfigService == null)
            {
                return null;
            }

            var tokens = await _authorisedConfigService.GetTokenGroupAsync();
            if (_authenticationRepo == null || !(NeedsRefresh(tokens?.UserTokens) || NeedsRefresh(tokens?.AgentTokens)))
            {
                return tokens;
            }

            await _refreshLock.WaitAsync();
            try
            {
                tokens = await _authorisedConfigService.GetTokenGroupAsync();
                if (NeedsRefresh(tokens?.UserTokens))
                {
                    var response = await _authenticationRepo.RefreshLogin(tokens.UserTokens.Refresh);
                    await _authorisedConfigService.SetUserTokenGroupAsync(response?.Success == true ? response.TokenGroup : null);
                }

                if (NeedsRefresh(tokens?.AgentTokens))
                {
                    var response = await _authenticationRepo.RefreshAgentLogin(tokens.AgentTokens.Refresh);
                    await _authorisedConfigService.SetAgentTokenGroupAsync(response?.Success == true ? response.TokenGroup : null);
                }
            }
            finally
            {
                _refreshLock.Release();
            }

            return await _authorisedConfigService.GetTokenGroupAsync();
        }

        private static bool NeedsRefresh(TokenGroup tokenGroup) =>
            !string.IsNullOrEmpty(tokenGroup?.Token) && !string.IsNullOrEmpty(tokenGroup.Refresh) && AuthHelpers.HasExpired(tokenGroup.Token);

        #endregion
    }
}
