/*
 * Subclass of WebRepoException with no state of its own; a failure raised as this type follows the
 * base's retry and logging path in RequestWithRetry.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ItemRepoException : WebRepoException
    {
        #region Public Constructors

        /// <summary>
        /// Base default constructor only.
        /// </summary>
        public ItemRepoException()
        {
        }
        public ItemRepoException(string message) : base(message)
        {
        }
        public ItemRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Constructors
    }
}
