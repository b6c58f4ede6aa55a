using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Contract.ErrorHandlers
{
    /// <summary>
    ///     Implementors of this interface provide a method of receiving and handling
    ///     responses from the Torrimex Web API, when it fails to complete requested
    ///     operations.
    /// </summary>
    public interface IWebRepoErrorHandler
    {
        /// <summary>
        ///     Handle the provided failure response in an implementation specific manner.
        /// </summary>
        Task Handle(HttpResponseMessage responseMessage, string url, string payload);
        
        
        /// <summary>
        ///     Handle the provided failure server message response
        /// </summary>
        Task Handle(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload); 
    }
}
