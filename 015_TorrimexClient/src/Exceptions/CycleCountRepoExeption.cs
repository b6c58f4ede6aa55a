/*
 * Subclass of WebRepoException that adds no state; each of its three constructors defers to a base
 * constructor.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class CycleCountRepoExeption : WebRepoException
    {
        #region Public Constructors

        public CycleCountRepoExeption()
        {
        }
        public CycleCountRepoExeption(string message) : base(message)
        {
        }
        /// <summary>
        /// When retryOnAnyWebError is false, a status code outside the retry list makes
        /// RequestWithRetry return an error result at once.
        /// </summary>
        public CycleCountRepoExeption(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Constructors
    }
}
