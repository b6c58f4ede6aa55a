/*
 * WebRepoException subclass; with default RequestWithRetry settings (retryOnAnyWebError true) it
 * is attempted up to maxRetries times, 3 by default, whatever its status code.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class CustomerRepoException : WebRepoException
    {
        #region Public Methods

        public CustomerRepoException()
        {
        }
        /// <summary>
        /// Passes the response details to the base unchanged.
        /// </summary>
        public CustomerRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public CustomerRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
