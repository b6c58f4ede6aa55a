using System.Collections.Generic;
using System.Net;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Exceptions
{
    /// <summary>
    /// A request of the PortalRepo that the server refused.
    /// </summary>
    public class PortalRepoException : WebRepoException
    {
        /// <summary>
        /// Creates an exception from the server's messages, the status code, url and payload.
        /// </summary>
        public PortalRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) :
            base(serverMessages, statusCode, url, payload)
        {
        }

        /// <summary>
        /// Creates an exception with a custom message.
        /// </summary>
        public PortalRepoException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a default exception.
        /// </summary>
        public PortalRepoException()
        {
        }
    }
}
