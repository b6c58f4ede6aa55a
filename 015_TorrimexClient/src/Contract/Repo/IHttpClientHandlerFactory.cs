using System.Net.Http;

namespace Torrimex.Client.Contract.Repo
{
    /// <summary>
    /// Creates the http client handler that is used by the Squid Http client to 
    /// configure the HttpClient instances that is returned from the client factory.
    /// Some platforms have requirements to handle https connections and consume self signed certificate chains.
    /// 
    /// <see cref="Torrimex.Common.Infrastructure.HttpClient.IHttpClientFactory.GetHttpClientFactory(System.Func{System.Net.Http.HttpClientHandler}, 
    /// System.Func{HttpMessageHandler},
    /// System.Net.Http.Headers.MediaTypeWithQualityHeaderValue)"/>
    /// </summary>
    public interface IHttpClientHandlerFactory
    {
        /// <summary>
        /// Returns the base HttpMessageHandler type, so a platform can supply a handler other than
        /// HttpClientHandler.
        /// </summary>
        HttpMessageHandler GetHttpHandler();
    }
}
