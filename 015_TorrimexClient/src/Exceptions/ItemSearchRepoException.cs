/*
 * WebRepoException subclass that adds no members; before each backoff, RequestWithRetry logs its
 * status code at Debug level.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ItemSearchRepoException : WebRepoException
    {
        #region Public Methods

        public ItemSearchRepoException()
        {
        }
        /// <summary>
        /// Forwards the four response details to the base unchanged.
        /// </summary>
        public ItemSearchRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public ItemSearchRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
