/*
 * Holds the settings for an HTTP client: target URL, auth type and auth payload, content
 * negotiation, expected responses, method and timeout. It also provides HttpRequestExtras, a
 * fluent builder for per-request overrides. The auth payload sits in an untyped object slot. When
 * that slot holds a Json.NET JObject, GetAuthConfig turns it into the typed config class chosen by
 * AuthorizationType and replaces the slot's contents, so the conversion happens once.
 * Authenticators call GetAuthConfig with the type they expect and get either that instance or an
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using Newtonsoft.Json.Linq;
using Melvetor.Squid.Contract.Enums;
using RestSharp;

namespace Melvetor.Squid.Net.Client.Http.Config
{
    public class HttpRequestConfigBase
    {
        public string Url { get; set; }
        public HttpRequestAuthType AuthorizationType { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Replaced by the AuthorizationConfig property. Maintained for backwards compatibility but maps to the AuthorizationConfig property")]
        public object Authorization { get => AuthorizationConfig; set => AuthorizationConfig = value; }
        /// <summary>
        /// May hold a JObject or an already typed auth config; GetAuthConfig can overwrite it with
        /// the converted instance.
        /// </summary>
        public object AuthorizationConfig { get; set; }

        public HttpRequestClientLogLevel LogLevel { get; set; }
    }

    public class HttpRequestConfig : HttpRequestConfigBase
    {
        public bool AllowSelfSignedCerts { get; set; }

        /// <summary>
        /// JSON unless set; the client-credentials authenticator falls back to this and to Accept
        /// when its own values are null.
        /// </summary>
        public HttpRequestMimeTypes ContentType { get; set; } = HttpRequestMimeTypes.JSON;
        public string CustomContentTypeString { get; set; }

        public HttpRequestMimeTypes Accept { get; set; } = HttpRequestMimeTypes.JSON;
        public string CustomAcceptString { get; set; }

        public List<string> AdditionalHeaders { get; set; }
        public Dictionary<HttpStatusCode, dynamic> ExpectedResponses { get; set; }

        public Method HttpMethod { get; set; } = Method.POST;
        /// <summary>
        /// Also bounds the client-credentials token fetch.
        /// </summary>
        public int TimeoutMs { get; set; } = 30 * 1000; // 30 seconds
    }

    public class HttpRequestExtras {
        public string RelativeUri { get; set; }
        public IList<QueryParameter> QueryParameters { get; set; }
        public Method? HttpMethod { get; set; }
        public Dictionary<HttpStatusCode, dynamic> ExpectedResponses { get; set; }
        public HttpRequestMimeTypes? ContentType { get; set; }
        public string CustomContentTypeString { get; set; }
        public HttpRequestMimeTypes? Accept { get; set; }
        public string CustomAcceptString { get; set; }

        /// <summary>
        /// Every constructor runs this one first, so QueryParameters is never null when
        /// AddQuerParameter appends.
        /// </summary>
        public HttpRequestExtras() {
            QueryParameters = new List<QueryParameter>();
        }
        public HttpRequestExtras(string relativeUrl) : this() {
            RelativeUri = relativeUrl;
        }
        public HttpRequestExtras(string name, string value, bool encode) : this() {
            AddQuerParameter(name, value, encode);
        }
        /// <summary>
        /// Chains through the relativeUrl constructor, which itself starts with the parameterless
        /// one.
        /// </summary>
        public HttpRequestExtras(string relativeUrl, string name, string value, bool encode) : this(relativeUrl) {
            AddQuerParameter(name, value, encode);
        }

        /// <summary>
        /// Appends, so adding the same name twice produces two entries; returns this for chaining.
        /// </summary>
        public HttpRequestExtras AddQuerParameter(string name, string value, bool encode) {
            QueryParameters.Add(new QueryParameter(){
                Name = name,
                Value = value,
                Encode = encode
            });
            return this;
        }

        public HttpRequestExtras SetRelativeUri(string relativeUrl) {
            RelativeUri = relativeUrl;
            return this;
        }

        public HttpRequestExtras SetHttpMethod(Method method) {
            HttpMethod = method;
            return this;
        }

        public HttpRequestExtras SetExpectedResponse(HttpStatusCode code, dynamic response) {
            // ExpectedResponses stays null until the first call, so anything reading it must allow
            // for null.
            if (ExpectedResponses == null) {
                ExpectedResponses = new Dictionary<HttpStatusCode, dynamic>();
            }
            // The indexer replaces an earlier entry for the same code instead of throwing as Add
            // would.
            ExpectedResponses[code] = response;

            return this;
        }

        /// <summary>
        /// Starts with a single expected 200 OK whose response value is null.
        /// </summary>
        public static HttpRequestExtras Default() {
            return (new HttpRequestExtras())
                .SetExpectedResponse(HttpStatusCode.OK, null);
        }
    }

    public class QueryParameter  {
        public string Name { get; set; }
        public string Value { get; set; }
        public bool Encode { get; set; }
    }

    public static class HttpRequestConfigExtensions {
        /// <summary>
        /// If the slot does not already hold T, converts it in place using AuthorizationType and
        /// checks again. Throws ArgumentException rather than returning null, and the message
        /// includes the type name of the stored config.
        /// </summary>
        public static T GetAuthConfig<T>(this HttpRequestConfig httpRequestConfig) where T : HttpRequestAuthConfigBase {
            // The first cast succeeds when the slot already holds T, which skips conversion.
            var ret = httpRequestConfig.AuthorizationConfig as T;
            if (ret == null) {
                LoadDynamicAuthConfig(httpRequestConfig);
            }

            // Casts again because LoadDynamicAuthConfig may have replaced the slot. If
            // AuthorizationType names a class other than T, the slot now holds that class and this
            // check fails. For example, BASIC with T as ClientCredentialsHttpRequestAuthConfig
            // throws with a message naming BasicHttpRequestAuthConfig.
            ret = httpRequestConfig.AuthorizationConfig as T;
            if (ret == null) {
                throw new System.ArgumentException("Unable to resolve AuthConfig of type '" +  typeof(T).Name  +  "' from '" + (httpRequestConfig.AuthorizationConfig?.GetType().Name ?? "null") + "'");
            }

            return ret;
        }

        public static void LoadDynamicAuthConfig(this HttpRequestConfig httpRequestConfig) {
            System.Type type = null;
            // Maps the auth type to its config class; None and any value not listed leave type
            // null, and the slot is left untouched.
            switch (httpRequestConfig.AuthorizationType) {
                case HttpRequestAuthType.None:
                    // No Auth type. Do nothing
                    break;
                case HttpRequestAuthType.APIKey:
                    type = typeof(ApiKeyAuthConfig);
                    break;
                case HttpRequestAuthType.SOAP:
                    type = typeof(SoapAuthConfig);
                    break;
                case HttpRequestAuthType.BASIC:
                    type = typeof(BasicHttpRequestAuthConfig);
                    break;
                case HttpRequestAuthType.Token:
                    type = typeof(TokenHttpRequestAuthConfig);
                    break;
                case HttpRequestAuthType.ClientCredentials:
                    type = typeof(ClientCredentialsHttpRequestAuthConfig);
                    break;
                case HttpRequestAuthType.OAuth1:
                    type = typeof(OAuth1HttpRequestAuthConfig);
                    break;
                case HttpRequestAuthType.OAuth2Token:
                // Both OAuth2 variants share one config class.
                case HttpRequestAuthType.OAuth2Authorization:
                    type = typeof(OAuth2HttpRequestAuthConfig);
                    break;
            }

            if (type == null) { return; }

            try
            {
                // Fails when the slot is not a JObject (the cast yields null) or when the JSON
                // cannot map to the type. Either way the catch below leaves the slot unchanged,
                // and GetAuthConfig's second check reports the failure.
                var newAuthConfig = (httpRequestConfig.AuthorizationConfig as JObject).ToObject(type);
                httpRequestConfig.AuthorizationConfig = newAuthConfig;

            }
            catch (System.Exception)
            {
            }
        }
    }
}
