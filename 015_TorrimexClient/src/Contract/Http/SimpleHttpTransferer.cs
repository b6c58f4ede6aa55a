using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;

namespace Torrimex.Client.Contract.Http
{
    /// <summary>
    /// Sends the repos' requests with one HttpClient, adding the bearer token. A device that was
    /// taken offline sends nothing; a request that cannot reach the server asks the connectivity
    /// service to check again.
    /// </summary>
    public class SimpleHttpTransferer : IHttpTransferer
    {
        private readonly ITorrimexOnlineConnectivityService _onlineConnectivityService;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// Creates a transferer over a handler from the factory, with the config's timeout (none
        /// when no config is given).
        /// </summary>
        public SimpleHttpTransferer(ITorrimexOnlineConnectivityService onlineConnectivityService,
            IHttpClientHandlerFactory httpClientHandlerFactory, IHttpTransfererConfig httpTransfererConfig = null)
            : this(onlineConnectivityService, httpClientHandlerFactory?.GetHttpHandler() ?? new HttpClientHandler(), httpTransfererConfig)
        {
        }

        /// <summary>
        /// Creates a transferer over the given handler.
        /// </summary>
        protected SimpleHttpTransferer(ITorrimexOnlineConnectivityService onlineConnectivityService,
            HttpMessageHandler handler, IHttpTransfererConfig httpTransfererConfig)
        {
            _onlineConnectivityService = onlineConnectivityService;
            _httpClient = new HttpClient(handler)
            {
                Timeout = (httpTransfererConfig ?? new DefaultHttpTransfererConfig()).RequestTimeout
            };
        }

        /// <inheritdoc />
        public async Task<HttpResponseMessage> GetResponse(HttpMethod method, string url, string content = null,
            string authToken = null, IDictionary<string, string> headers = null, string agentAuthToken = null)
        {
            using (var request = new HttpRequestMessage(method, url))
            {
                if (content != null)
                {
                    request.Content = new StringContent(content, Encoding.UTF8, "application/json");
                }

                return await SendAsync(request, authToken, headers, agentAuthToken);
            }
        }

        /// <inheritdoc />
        public async Task<HttpResponseMessage> PostMultipartFormData(string url, MultipartFormDataContent content,
            string authToken = null, IDictionary<string, string> headers = null, string agentAuthToken = null)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = content })
            {
                return await SendAsync(request, authToken, headers, agentAuthToken);
            }
        }

        /// <summary>
        /// The user token is sent when there is one, else the agent token.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, string authToken,
            IDictionary<string, string> headers, string agentAuthToken)
        {
            if (_onlineConnectivityService != null && _onlineConnectivityService.IsForcedOffline())
            {
                throw new WebException($"The device is offline: {request.Method} {request.RequestUri} was not sent.",
                    WebExceptionStatus.ConnectFailure);
            }

            var token = string.IsNullOrEmpty(authToken) ? agentAuthToken : authToken;
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            try
            {
                return await _httpClient.SendAsync(request).ConfigureAwait(false);
            }
            catch (HttpRequestException)
            {
                _onlineConnectivityService?.QueueOnlineCheck();
                throw;
            }
            catch (TaskCanceledException)
            {
                _onlineConnectivityService?.QueueOnlineCheck();
                throw;
            }
        }
    }
}
