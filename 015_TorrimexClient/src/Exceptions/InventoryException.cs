/*
 * WebRepoException subclass that adds nothing; it offers default, message-only and response-detail
 * constructors, each deferring to the base.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class InventoryException : WebRepoException
    {
        #region Public Constructors

        public InventoryException()
        {
        }
        public InventoryException(string message) : base(message)
        {
        }
        /// <summary>
        /// Example: with status 500, retryOnAnyWebError false and the default retry list,
        /// RequestWithRetry stops after this first failure.
        /// </summary>
        public InventoryException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Constructors
    }
}
