namespace Melvetor.Squid.Net.Client.Http
{
    using System;
    using RestSharp.Authenticators;

    /// <summary>
    /// Factory for creating http clients
    /// </summary>
    public interface IHttpRequestClientFactory
    {
        /// <summary>
        /// Create an http client
        /// </summary>
        HttpRequestClient CreateClient(Config.HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);
        /// <summary>
        /// Create a typed client
        /// </summary>
        HttpRequestClient<TRequestBody> CreateClient<TRequestBody>(Config.HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);
        /// <summary>
        /// Create a typed client
        /// </summary>
        HttpRequestClient<TRequestBody, TResponse> CreateClient<TRequestBody, TResponse>(Config.HttpRequestConfig config, Func<IAuthenticator> authenticatorFunc = null);
    }
}
