/*
 * Typed front end for requests that send a JSON body but need no typed reply. Each SendAsync
 * overload serialises the body with the shared NewtonsoftSerialiser and returns the base client's
 * untyped response unchanged. Nothing is caught here, so serialisation and transport exceptions
 * reach the caller.
 */
using System;
using System.Threading.Tasks;
using Melvetor.Squid.Lite.Utilities;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Client.Http.Config;
using RestSharp.Authenticators;

namespace Melvetor.Squid.Net.Client.Http
{
    public class HttpRequestClient<TRequestBody> : HttpRequestClient, IDisposable
    {
        public HttpRequestClient(HttpRequestConfig httpConfig, ILogService logger, Func<IAuthenticator> authenticatorFunc = null) : base(httpConfig, logger, authenticatorFunc)
        {
        }
        
        /// <summary>
        /// Overloads are virtual, so a subclass can change how a body is sent.
        /// </summary>
        public virtual async Task<HttpRequestClientResponse> SendAsync(TRequestBody value)
        {
            return await base.SendAsync(NewtonsoftSerialiser.Current.SerializeObject(value));
        }

        public virtual async Task<HttpRequestClientResponse> SendAsync(TRequestBody value, HttpRequestExtras requestExtras)
        {
            return await base.SendAsync(NewtonsoftSerialiser.Current.SerializeObject(value), requestExtras);
        }
        
        public virtual async Task<HttpRequestClientResponse> SendAsync(TRequestBody value, HttpRequestConfig config)
        {
            return await base.SendAsync(NewtonsoftSerialiser.Current.SerializeObject(value), config);
        }

        public virtual async Task<HttpRequestClientResponse> SendAsync(TRequestBody value, HttpRequestConfig config, HttpRequestExtras requestExtras)
        {
            return await base.SendAsync(NewtonsoftSerialiser.Current.SerializeObject(value), config, requestExtras);
        }
    }
}
