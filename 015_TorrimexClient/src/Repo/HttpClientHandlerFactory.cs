using System.Net.Http;
using Torrimex.Client.Contract.Repo;

namespace Torrimex.Client.Repo
{
    /// <summary>
    /// HTTP Client Handler Factory
    /// </summary>
    public class HttpClientHandlerFactory : IHttpClientHandlerFactory
    {
        /// <summary>
        /// Create default handler used with http client 
        /// </summary>
        /// <returns>HTTP Client Handler</returns>
        public HttpMessageHandler GetHttpHandler()
        {
            // Each call creates a new handler with default settings, so no two callers share one.
            var handler = new HttpClientHandler();
            return handler;
        }
    }
}
