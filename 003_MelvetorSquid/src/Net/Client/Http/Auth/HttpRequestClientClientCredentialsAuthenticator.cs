/*
 * Adds a bearer token to each outgoing RestSharp request. The token comes from a separate token
 * endpoint using the OAuth client-credentials grant and is cached until it ages out. The
 * constructor resolves the typed auth settings from the shared HttpRequestConfig. Authenticate
 * checks the cached token and, when it is missing or expired, blocks on SetAuthToken, which posts
 * the credentials in the configured body format. SetAuthToken stores the token, grant time and
 * lifetime in instance fields that every request through this instance shares.
 */
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Text;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Client.Http.Config;
using Melvetor.Squid.Lite.Utilities;
using System.Net;
using System.IO;

namespace Melvetor.Squid.Net.Client.Http.Auth {
    public class HttpRequestClientClientCredentialsAuthenticator : IAuthenticator {
        private readonly ClientCredentialsHttpRequestAuthConfig _authConfig = null;
        private readonly HttpRequestConfig _httpConfig = null;
        private readonly ILogService _logger = null;

        /// <summary>
        /// Stays null until the first successful fetch; once a token is cached, expiry is judged
        /// only from this value plus _tokenTimeoutSeconds.
        /// </summary>
        private DateTime? _grantedOn = null;
        private string _accessToken = "";
        /// <summary>
        /// The starting value is replaced on every successful fetch.
        /// </summary>
        private int _tokenTimeoutSeconds = 3600;

        public HttpRequestClientClientCredentialsAuthenticator(HttpRequestConfig httpConfig, ILogService logger) {
            _httpConfig = httpConfig;
            _logger = logger;

            // GetAuthConfig converts an untyped JSON config in place on httpConfig. It throws
            // ArgumentException itself if the slot cannot become this type, so a bad config fails
            // here, before any request is sent.
            _authConfig = httpConfig.GetAuthConfig<ClientCredentialsHttpRequestAuthConfig>();
            if (_authConfig == null) {
                _logger.LogMessage("Unable to resolve AuthConfig of type '" +  typeof(ClientCredentialsHttpRequestAuthConfig).Name  +  "', no Authentication will be used.", ErrorLevel.Fatal);
                throw new System.ArgumentException("Unable to resolve AuthConfig of type '" +  typeof(ClientCredentialsHttpRequestAuthConfig).Name + "'");
            }
        }

        public void Authenticate(IRestClient client, IRestRequest request) {
            // Refreshes when no token is cached or when grant time plus lifetime has passed.
            // Example: expires_in 3600 with _grantedOn stored five minutes back means the first
            // request after 55 minutes triggers a refresh.
            if (string.IsNullOrEmpty(_accessToken) ||
                (_grantedOn.HasValue && _grantedOn.Value.AddSeconds(_tokenTimeoutSeconds) < DateTime.UtcNow))
            {
                // Runs the async fetch on the thread pool and blocks until it finishes. An
                // exception from SetAuthToken arrives wrapped in an AggregateException from Wait,
                // and the header below is then not added.
                Task.Run(async () => await SetAuthToken()).Wait();
            }

            // If the fetch stored a null token after an unreadable response, the header becomes
            // "Bearer " with nothing after it, and the next call fetches again.
            request.AddHeader("Authorization", $"Bearer {_accessToken}");
        }

        /// <summary>
        /// Only the log message depends on why the refresh happened; the request built below is the
        /// same in every case.
        /// </summary>
        private async Task SetAuthToken() {
            if (string.IsNullOrEmpty(_accessToken)) {
                _logger.LogMessage($"{_httpConfig.Url}: Getting Auth token => Initial login");
            } else if (_grantedOn.HasValue && _grantedOn.Value.AddSeconds(_tokenTimeoutSeconds) < DateTime.UtcNow) {
                _logger.LogMessage($"{_httpConfig.Url}: Getting Auth token => Token expired at '{_grantedOn.Value.AddSeconds(_tokenTimeoutSeconds).ToLocalTime()}'");
            } else {
                _logger.LogMessage($"{_httpConfig.Url}: Getting Auth token => unknown reason");
            }

            // A new RestClient is built for each fetch and is aimed at AuthUrl rather than the
            // API's Url.
            var tokenClient = new RestClient(_authConfig.AuthUrl);
            var request = new RestRequest(Method.POST);

            // A null ContentType or Accept falls back to the parent config's value. The result is
            // written back onto the shared auth config, so later fetches see it as already set.
            _authConfig.ContentType = _authConfig.ContentType ?? _httpConfig.ContentType;
            request.AddHeader("Content-Type", _authConfig.GetContentTypeString());
            _authConfig.Accept = _authConfig.Accept ?? _httpConfig.Accept;
            request.AddHeader("Accept", _authConfig.GetAcceptString());

            var requestData = new AuthRequest() {
                audience = _authConfig.Audience,
                client_id = _authConfig.ClientId,
                client_secret = _authConfig.ClientSecret,
                grant_type = "client_credentials"
            };
            // The body format follows ContentType. The URLEncoded form escapes each value, and any
            // other type sends no body.
            switch (_authConfig.ContentType) {
                case HttpRequestMimeTypes.JSON:
                    // JSON sends the serialized AuthRequest as the raw body, with the lowercase
                    // property names as field names.
                    request.AddParameter("", NewtonsoftSerialiser.Current.SerializeObject(requestData), ParameterType.RequestBody);
                    break;
                case HttpRequestMimeTypes.FormData:
                    // Form data adds each field as a plain request parameter and leaves the body
                    // encoding to RestSharp.
                    request.AddParameter("grant_type", requestData.grant_type);
                    request.AddParameter("audience", requestData.audience);
                    request.AddParameter("client_id", requestData.client_id);
                    request.AddParameter("client_secret", requestData.client_secret);
                    break;
                case HttpRequestMimeTypes.XML:
                    // The XmlSerializer bytes are turned back into a UTF-8 string to become the
                    // raw body.
                    var xmlData = Encoding.UTF8.GetString(SerializeXml(requestData));
                    request.AddParameter("", xmlData, ParameterType.RequestBody);
                    break;
                case HttpRequestMimeTypes.URLEncoded:
                    var urlEncodedData = $"grant_type={Uri.EscapeDataString(requestData.grant_type)}&audience={Uri.EscapeDataString(requestData.audience ?? "")}&client_id={Uri.EscapeDataString(requestData.client_id ?? "")}&client_secret={Uri.EscapeDataString(requestData.client_secret ?? "")}";
                    request.AddParameter("", urlEncodedData, ParameterType.RequestBody);
                    break;
            }

            try {
                // The token fetch is bounded by the same TimeoutMs as regular requests; when it
                // runs out, the cancellation surfaces as the OperationCanceledException caught
                // below.
                var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromMilliseconds(_httpConfig.TimeoutMs));
                var response = await tokenClient.ExecuteAsync(request, cts.Token);

                if (response.StatusCode == HttpStatusCode.OK) {
                    // LogIfErrorWithResult runs the deserializer and logs any failure as Critical;
                    // a null result is handled by the ?. operators below.
                    var authResponse = _logger.LogIfErrorWithResult(
                        () => NewtonsoftSerialiser.Current.DeserializeObject<AuthResponse>(response.Content),
                        $"Unable to deserialize auth token content to type '{typeof(AuthResponse)}'",
                        ErrorLevel.Critical
                    );
                    _accessToken = authResponse?.ReturnValue.access_token;

                    _grantedOn = DateTime.UtcNow.AddMinutes(-5); // Setting this 5 minutes sooner to account for any potential time discrepencies or long network time
                    // The 1800 fallback applies only when authResponse itself is null. A body
                    // without expires_in deserializes to 0, so the token counts as expired at once
                    // (granted five minutes back plus 0 seconds) and every later call fetches
                    // again.
                    _tokenTimeoutSeconds = authResponse?.ReturnValue.expires_in ?? 1800; // 30 minutes is default if the auth response is missing
                } else if (response.StatusCode == HttpStatusCode.Unauthorized ||
                    response.StatusCode == HttpStatusCode.BadRequest ||
                    response.StatusCode == HttpStatusCode.Forbidden) {
                    // Codes 400, 401 and 403 are treated as bad credentials and thrown without
                    // logging; any other non-200 code is logged as a warning before throwing.
                    throw new ArgumentOutOfRangeException($"Unable to authenticate with the provided Client Credentials. Error code is '{response.StatusCode}'. Response is '{response.Content}'");
                } else {
                    _logger.LogMessage($"Error getting Auth Response for Client Credentials. Error code is '{response.StatusCode}'. Response is '{response.Content}'", ErrorLevel.Warning);
                    throw new Exception($"Unknown RestClient response. StatusCode: '{response.StatusCode}', Erroressage: '{response.ErrorMessage}', ErrorException: '{NewtonsoftSerialiser.Current.SerializeObject(response.ErrorException)}'");
                }
            } catch (OperationCanceledException) {
                // Only the timeout is caught here; the exceptions thrown above for status codes
                // pass straight out because they are not cancellations.
                _logger.LogMessage("Error getting Auth Response for Client Credentials => Timeout", ErrorLevel.Warning);
                throw new Exception($"Error getting Auth Response for Client Credentials => Timeout");
            }
        }

        /// <summary>
        /// Serializes using the runtime type of obj into memory and returns the raw bytes.
        /// </summary>
        private byte[] SerializeXml(Object obj) {
            using(var ms = new MemoryStream())
            {
                var xs = new System.Xml.Serialization.XmlSerializer(obj.GetType());
                xs.Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Token request payload; the lowercase property names become the field or element names in
        /// the JSON and XML bodies.
        /// </summary>
        public class  AuthRequest {
            public string client_id { get; set; }
            public string client_secret { get; set; }
            public string grant_type { get; set; }
            public string audience { get; set; }
            public string scope { get; set; }
        }

        /// <summary>
        /// Token endpoint reply, read as JSON whatever the Accept type; expires_in is the lifetime
        /// in seconds, as the AddSeconds calls treat it.
        /// </summary>
        public class AuthResponse {
            public string access_token { get; set; }
            public int expires_in { get; set; }
            public string token_type { get; set; }
        }
    }
}
