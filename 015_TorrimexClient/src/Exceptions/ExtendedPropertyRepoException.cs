/*
 * Thin subclass of WebRepoException; after catching it, RequestWithRetry waits backoffDelayMs
 * between attempts, or 2000 ms when that setting is zero or negative.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ExtendedPropertyRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Forwards to the base unchanged.
        /// </summary>
        public ExtendedPropertyRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public ExtendedPropertyRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
