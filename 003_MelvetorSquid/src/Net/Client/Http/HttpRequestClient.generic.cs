/*
 * Adds typed request and response handling on top of the untyped HttpRequestClient base. Each
 * SendAsync overload serialises the body to JSON text with the shared NewtonsoftSerialiser and
 * passes that string to the matching base overload: default config, per-request extras, a
 * replacement config, or both. It then converts the raw response into
 * HttpRequestClientResponse<TResponse>. Only that conversion is guarded: if it throws, the failure
 * is logged through the base logger and an error response is returned in its place. Serialisation
 * and transport exceptions are not caught here.
 */
using System;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Client.Http.Config;
using RestSharp.Authenticators;

namespace Melvetor.Squid.Net.Client.Http
{
    /// <summary>
    /// TRequestBody is serialised into the request body and TResponse is the type the response is
    /// converted to; construction, config, logger and the optional authenticator factory all pass
    /// straight to the base class.
    /// </summary>
    public class HttpRequestClient<TRequestBody, TResponse> : HttpRequestClient, IDisposable
    {
        public HttpRequestClient(HttpRequestConfig httpConfig, Melvetor.Squid.Logging.Contract.ILogService logger, Func<IAuthenticator> authenticatorFunc = null) : base(httpConfig, logger, authenticatorFunc)
        {
        }
        
        /// <summary>
        /// Sends an async HTTP request to the destination URL and returns a single result
        /// </summary>
        public async Task<HttpRequestClientResponse<TResponse>> SendAsync(TRequestBody value)
        {
            // Keeping the serialised text in a local lets the error path report exactly what was
            // sent.
            var requestPayload = NewtonsoftSerialiser.Current.SerializeObject(value);
            var response = await base.SendAsync(requestPayload);
            
            try
            {
                // Any exception raised while building the typed result, for example when the
                // response body does not fit TResponse, falls to the catch below.
                return HttpRequestClientResponse<TResponse>.FromHttpRequestClientResponse<TResponse>(response);
            }
            catch (Exception e)
            {
                _logger.LogMessage($"HttpRequestClient('{_httpConfig.Url}'): Error converting to typed response", ErrorLevel.Error, e);
                // The error result keeps the HTTP status code from the raw response and pairs the
                // sent JSON with the unparsed response text, so a mismatch can be inspected
                // without resending.
                return HttpRequestClientResponse<TResponse>.Error(response.ResponseCode, new HttpRequestClientError
                {
                    Payload = requestPayload,
                    ActualResponse = response.ResponseString
                });
            }
        }
        
        /// <summary>
        /// Sends an async HTTP request to the destination URL and returns a single result
        /// </summary>
        public async Task<HttpRequestClientResponse<TResponse>> SendAsync(TRequestBody value, HttpRequestExtras requestExtras)
        {
            var requestPayload = NewtonsoftSerialiser.Current.SerializeObject(value);
            var response = await base.SendAsync(requestPayload, requestExtras);
            
            try
            {
                return HttpRequestClientResponse<TResponse>.FromHttpRequestClientResponse<TResponse>(response);
            }
            catch (Exception e)
            {
                _logger.LogMessage($"HttpRequestClient('{_httpConfig.Url}'): Error converting to typed response", ErrorLevel.Error, e);
                return HttpRequestClientResponse<TResponse>.Error(response.ResponseCode, new HttpRequestClientError
                {
                    Payload = requestPayload,
                    ActualResponse = response.ResponseString
                });
            }
        }
        
        /// <summary>
        /// Sends an async HTTP request to the destination URL and returns a single result
        /// </summary>
        public async Task<HttpRequestClientResponse<TResponse>> SendAsync(TRequestBody value, HttpRequestConfig config)
        {
            var requestPayload = NewtonsoftSerialiser.Current.SerializeObject(value);
            var response = await base.SendAsync(requestPayload, config);
            
            try
            {
                return HttpRequestClientResponse<TResponse>.FromHttpRequestClientResponse<TResponse>(response);
            }
            catch (Exception e)
            {
                // The log names the URL from the client's own _httpConfig, not from the config
                // passed to this call.
                _logger.LogMessage($"HttpRequestClient('{_httpConfig.Url}'): Error converting to typed response", ErrorLevel.Error, e);
                return HttpRequestClientResponse<TResponse>.Error(response.ResponseCode, new HttpRequestClientError
                {
                    Payload = requestPayload,
                    ActualResponse = response.ResponseString
                });
            }
        }
        
        /// <summary>
        /// Sends an async HTTP request to the destination URL and returns a single result
        /// </summary>
        public async Task<HttpRequestClientResponse<TResponse>> SendAsync(TRequestBody value, HttpRequestConfig config, HttpRequestExtras requestExtras)
        {
            // Both overrides are forwarded together; conversion and fallback work as in the other
            // overloads.
            var requestPayload = NewtonsoftSerialiser.Current.SerializeObject(value);
            var response = await base.SendAsync(requestPayload, config, requestExtras);
            
            try
            {
                return HttpRequestClientResponse<TResponse>.FromHttpRequestClientResponse<TResponse>(response);
            }
            catch (Exception e)
            {
                _logger.LogMessage($"HttpRequestClient('{_httpConfig.Url}'): Error converting to typed response", ErrorLevel.Error, e);
                return HttpRequestClientResponse<TResponse>.Error(response.ResponseCode, new HttpRequestClientError
                {
                    Payload = requestPayload,
                    ActualResponse = response.ResponseString
                });
            }
        }
    }
}
