/*
 * Adds no members of its own. Because it is a WebRepoException, RequestWithRetry retries it when
 * retryOnAnyWebError is true or its status code is in the retry list.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class AdvancedSearchRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Passes the server messages, status, URL and payload straight to the base.
        /// </summary>
        public AdvancedSearchRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public AdvancedSearchRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
