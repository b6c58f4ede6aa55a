using System;
using System.Collections.Generic;
using System.Net;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Exceptions
{
    /// <summary>
    /// Exception to capture Retail Stock database exceptions
    /// </summary>
    public class RetailStockRepoException : WebRepoException
    {
        /// <summary>
        /// Create a new exception with collated server messages, the http status code,
        /// the request url and the request payload.
        /// </summary>
        /// <param name="serverMessages">collated server messages</param>
        /// <param name="statusCode">http status code</param>
        /// <param name="url">http url</param>
        /// <param name="payload">http payload</param>
        public RetailStockRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : 
            base(serverMessages, statusCode, url, payload)
        {
        }

        /// <summary>
        /// Creates a new exception with a custom message.
        /// </summary>
        /// <param name="message">Custom Message</param>
        public RetailStockRepoException(string message) : base(message)
        {
        }

        /// <summary>
        /// Create a new default exception.
        /// </summary>
        public RetailStockRepoException()
        {
        }
    }
}
