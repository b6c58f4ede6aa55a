using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Torrimex.Client.Contract.Http
{
    /// <summary>
    ///     An abstraction over the way that we send http requests.
    /// </summary>
    public interface IHttpTransferer
    {
        /// <summary>
        ///     Get the http response, as a concrete HttpResponseMessage object,
        ///     asynchronously from the given URL.
        /// </summary>
        Task<HttpResponseMessage> GetResponse(HttpMethod method, string url, string content = null,
            string authToken = null, IDictionary<string, string> headers = null, string agentAuthToken = null);

        /// <summary>
        ///     Post data using FormData from an HTML form.
        ///     In particular, used for posting an image, but could be used for files, etc.
        /// </summary>
        /// <param name="agentAuthToken">The authentication token of the logged in agent</param>
        Task<HttpResponseMessage> PostMultipartFormData(
            string url, 
            MultipartFormDataContent content, 
            string authToken = null, 
            IDictionary<string, string> headers = null, string agentAuthToken = null);
    }
}
