/*
 * WebRepoException subclass with only forwarding constructors; it shares all of the base's
 * behaviour.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ErrorRepoException : WebRepoException
    {
        #region Public Methods

        public ErrorRepoException(string message) : base(message)
        {
        }
        /// <summary>
        /// The URL given here appears in the backoff log line that RequestWithRetry writes.
        /// </summary>
        public ErrorRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Methods
    }
}
