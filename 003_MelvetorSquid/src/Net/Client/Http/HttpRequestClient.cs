/*
 * Builds and sends one HTTP request per call with RestSharp and sorts the reply; every SendAsync
 * overload ends in the four-argument one. That method gets an authenticator from GetAuthenticator,
 * adds headers, query parameters, header-style auth from AddAuthHeaders and the body, then
 * executes. Transport failures throw, 3xx replies return as redirects, and other replies are
 * judged against expected responses or the 2xx range. The authenticator built for the
 * constructor's config is kept in _authenticator across calls until Dispose clears it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Client.Http.Auth;
using Melvetor.Squid.Net.Client.Http.Config;
using RestSharp;
using RestSharp.Authenticators;

namespace Melvetor.Squid.Net.Client.Http
{
    /// <summary>
    /// Sends a string body to the configured URL with RestSharp and sorts the reply into success,
    /// redirect or error. A request that gets no reply at all (refused, unreachable, timed out)
    /// throws its transport exception, so callers such as RequestWithRetryAsync can retry it.
    /// </summary>
    public class HttpRequestClient : IDisposable
    {
        protected readonly ILogService _logger;
        protected readonly HttpRequestConfig _httpConfig;

        private readonly Func<IAuthenticator> _authenticatorFunc;
        /// <summary>
        /// Built once for the constructor's config, so a client credentials token is reused.
        /// </summary>
        private IAuthenticator _authenticator;

        /// <summary>
        /// authenticatorFunc is optional; when given, it replaces both the config's RestSharp
        /// authenticator and the header auth in AddAuthHeaders.
        /// </summary>
        public HttpRequestClient(HttpRequestConfig httpConfig, ILogService logger, Func<IAuthenticator> authenticatorFunc = null)
        {
            _httpConfig = httpConfig;
            _logger = logger;
            _authenticatorFunc = authenticatorFunc;
        }

        /// <summary>
        /// Sends the body with the constructor's config.
        /// </summary>
        public Task<HttpRequestClientResponse> SendAsync(string payload)
        {
            return SendAsync(payload, _httpConfig, null);
        }

        /// <summary>
        /// Sends the body with the constructor's config and the call's overrides.
        /// </summary>
        public Task<HttpRequestClientResponse> SendAsync(string payload, HttpRequestExtras requestExtras)
        {
            return SendAsync(payload, _httpConfig, requestExtras);
        }

        /// <summary>
        /// Sends the body with another config.
        /// </summary>
        public Task<HttpRequestClientResponse> SendAsync(string payload, HttpRequestConfig config)
        {
            return SendAsync(payload, config, null);
        }

        /// <summary>
        /// Sends the body with the config and overrides given. Expected responses (from the extras,
        /// else the config) decide success: a listed status whose expected body is null or equal
        /// to the reply succeeds; without any listed, a 2xx reply succeeds.
        /// </summary>
        public async Task<HttpRequestClientResponse> SendAsync(string payload, HttpRequestConfig config, HttpRequestExtras requestExtras)
        {
            // A new RestClient is built on every call, so only the authenticator is shared between
            // calls.
            var client = new RestClient(config.Url) { Authenticator = GetAuthenticator(config) };
            if (config.AllowSelfSignedCerts)
            {
                // Because the callback returns true for every certificate, certificate errors do
                // not fail the request; this holds only for this call's client.
                client.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            }

            // The extras' RelativeUri and HttpMethod override; without them the resource is empty,
            // so the request goes to config.Url itself. The timeout always comes from the config.
            var request = new RestRequest(requestExtras?.RelativeUri ?? "", requestExtras?.HttpMethod ?? config.HttpMethod) { Timeout = config.TimeoutMs };
            var accept = requestExtras?.GetAcceptString() ?? config.GetAcceptString();
            var contentType = requestExtras?.GetContentTypeString() ?? config.GetContentTypeString();
            request.AddHeader("Accept", accept);
            // Each entry is "Name: Value", split at the first colon and trimmed, so "X-Trace: a:b"
            // gives name "X-Trace" and value "a:b". An entry with no colon, or one that starts
            // with a colon, is skipped.
            foreach (var header in config.AdditionalHeaders ?? new List<string>())
            {
                var colon = header.IndexOf(':');
                if (colon > 0)
                {
                    request.AddHeader(header.Substring(0, colon).Trim(), header.Substring(colon + 1).Trim());
                }
            }

            foreach (var query in requestExtras?.QueryParameters ?? new List<QueryParameter>())
            {
                request.AddQueryParameter(query.Name, query.Value, query.Encode);
            }

            // Auth headers are added after the additional headers, so any clash between them is
            // settled by RestSharp's handling of repeated names.
            AddAuthHeaders(config, request);
            // A null or empty payload sends no body, and so no content type either.
            if (!string.IsNullOrEmpty(payload))
            {
                request.AddParameter(contentType, payload, ParameterType.RequestBody);
            }

            var stopwatch = Stopwatch.StartNew();
            var response = await client.ExecuteAsync(request).ConfigureAwait(false);
            if (config.LogLevel == HttpRequestClientLogLevel.Detailed)
            {
                _logger?.LogMessage($"HttpRequestClient('{config.Url}'): {request.Method} '{request.Resource}' answered '{response.StatusCode}' in {stopwatch.ElapsedMilliseconds}ms", ErrorLevel.Debug);
            }

            // Any status other than Completed means no HTTP reply came back. The request's own
            // exception is rethrown, or else a WebException is built that is marked Timeout only
            // for TimedOut, so retrying callers see a throw rather than an error response.
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                throw response.ErrorException ?? new WebException(response.ErrorMessage ?? response.ResponseStatus.ToString(), response.ResponseStatus == ResponseStatus.TimedOut ? WebExceptionStatus.Timeout : WebExceptionStatus.UnknownError);
            }

            // 3xx replies return before the expected-response check, so they are never judged as
            // success or error, whatever the config lists.
            var code = (int)response.StatusCode;
            if (code >= 300 && code < 400)
            {
                return new HttpRequestClientResponse
                {
                    ResponseType = HttpRequestClientResponseType.RedirectResponse,
                    ResponseCode = response.StatusCode,
                    ResponseString = response.Content,
                    ResponseHeaders = response.Headers
                };
            }

            // A non-null extras dictionary replaces the config's whole dictionary, with no
            // merging. An empty one falls back to the 2xx rule.
            var expectedResponses = requestExtras?.ExpectedResponses ?? config.ExpectedResponses;
            string expected = null;
            var success = code >= 200 && code < 300;
            if (expectedResponses != null && expectedResponses.Count > 0)
            {
                // Once statuses are listed, only those statuses succeed. With {404: null}, a 404
                // with any body succeeds and a 200 fails.
                success = expectedResponses.TryGetValue(response.StatusCode, out var expectedValue);
                object expectedBody = expectedValue;
                if (success && expectedBody != null)
                {
                    // A non-string expected body is serialized with Json.NET and compared as exact
                    // text, so {a = 1} becomes {"a":1}, and a reply of { "a": 1 } fails because
                    // its whitespace differs.
                    expected = expectedBody is string text ? text : Newtonsoft.Json.JsonConvert.SerializeObject(expectedBody);
                    success = expected == response.Content;
                }
            }

            if (success)
            {
                return HttpRequestClientResponse.Success(response.StatusCode, response.Content, response.Headers);
            }

            // Failures are logged at Debug whatever LogLevel is set to, unlike the detailed timing
            // line above.
            _logger?.LogMessage($"HttpRequestClient('{config.Url}'): {request.Method} '{request.Resource}' failed with '{response.StatusCode}'", ErrorLevel.Debug);
            var error = HttpRequestClientResponse.Error(response.StatusCode, new HttpRequestClientError
            {
                Payload = payload,
                ExpectedResponse = expected,
                ActualResponse = response.Content
            });
            // The error response also carries the raw body and headers, apart from the
            // HttpRequestClientError details.
            error.ResponseString = response.Content;
            error.ResponseHeaders = response.Headers;
            return error;
        }

        /// <summary>
        /// The caller's authenticator when one was given, else the RestSharp authenticator of the
        /// config's auth type (built once for the constructor's config).
        /// </summary>
        private IAuthenticator GetAuthenticator(HttpRequestConfig config)
        {
            // The cache is used only when the config is the constructor's instance, compared by
            // reference. An equal but different config instance builds a new authenticator on
            // every call.
            if (config == _httpConfig && _authenticator != null)
            {
                return _authenticator;
            }

            IAuthenticator authenticator = null;
            if (_authenticatorFunc != null)
            {
                // For the constructor's config the factory runs once and its result is cached; for
                // any other config it runs on every call.
                authenticator = _authenticatorFunc();
            }
            else
            {
                // Auth types with no case here, such as Token, APIKey and SOAP, leave the
                // authenticator null; AddAuthHeaders covers those three as plain headers.
                switch (config.AuthorizationType)
                {
                    case HttpRequestAuthType.BASIC:
                        var basic = config.GetAuthConfig<BasicHttpRequestAuthConfig>();
                        authenticator = new HttpBasicAuthenticator(basic.Username, basic.Password);
                        break;
                    case HttpRequestAuthType.ClientCredentials:
                        authenticator = new HttpRequestClientClientCredentialsAuthenticator(config, _logger);
                        break;
                    case HttpRequestAuthType.OAuth1:
                        var oauth1 = config.GetAuthConfig<OAuth1HttpRequestAuthConfig>();
                        authenticator = OAuth1Authenticator.ForProtectedResource(oauth1.ConsumerKey, oauth1.ConsumerSecret, oauth1.AccessToken, oauth1.AccessTokenSecret, oauth1.SignatureMethod);
                        break;
                    case HttpRequestAuthType.OAuth2Token:
                        authenticator = new OAuth2UriQueryParameterAuthenticator(config.GetAuthConfig<OAuth2HttpRequestAuthConfig>().Token);
                        break;
                    case HttpRequestAuthType.OAuth2Authorization:
                        var oauth2 = config.GetAuthConfig<OAuth2HttpRequestAuthConfig>();
                        // An empty or null TokenType falls back to "Bearer".
                        authenticator = new OAuth2AuthorizationRequestHeaderAuthenticator(oauth2.Token, string.IsNullOrEmpty(oauth2.TokenType) ? "Bearer" : oauth2.TokenType);
                        break;
                }
            }

            // Only the constructor's config is cached, so a client credentials token fetched by
            // that authenticator is reused by later calls.
            if (config == _httpConfig)
            {
                _authenticator = authenticator;
            }

            return authenticator;
        }

        /// <summary>
        /// The auth kinds that are plain headers: a bearer token, an API key, and SOAP's basic
        /// credentials with its custom parameters as headers.
        /// </summary>
        private void AddAuthHeaders(HttpRequestConfig config, RestRequest request)
        {
            // When the caller supplies an authenticator, no auth headers are added, even if the
            // config names a header-based auth type.
            if (_authenticatorFunc != null)
            {
                return;
            }

            switch (config.AuthorizationType)
            {
                case HttpRequestAuthType.Token:
                    request.AddHeader("Authorization", $"Bearer {config.GetAuthConfig<TokenHttpRequestAuthConfig>().Token}");
                    break;
                case HttpRequestAuthType.APIKey:
                    request.AddHeader("X-API-Key", config.GetAuthConfig<ApiKeyAuthConfig>().ApiKey);
                    break;
                case HttpRequestAuthType.SOAP:
                    var soap = config.GetAuthConfig<SoapAuthConfig>();
                    // The user name and password are joined with a colon, UTF-8 encoded and Base64
                    // encoded: user "u" and password "p" give "Basic dTpw".
                    request.AddHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{soap.Username}:{soap.Password}")));
                    foreach (var parameter in soap.CustomParameters ?? new Dictionary<string, string>())
                    {
                        request.AddHeader(parameter.Key, parameter.Value);
                    }

                    break;
            }
        }

        /// <summary>
        /// Drops the cached authenticator (and so any token it holds).
        /// </summary>
        public void Dispose()
        {
            // The client remains usable after this; the next call with the constructor's config
            // builds a new authenticator.
            _authenticator = null;
        }
    }
}
