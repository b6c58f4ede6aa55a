/*
 * Adds no behaviour beyond WebRepoException, whose catch branch in RequestWithRetry is checked
 * before the connectivity and exception-type checks.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class CustomRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Uses the base default constructor; nothing is set here.
        /// </summary>
        public CustomRepoException()
        {
        }
        public CustomRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public CustomRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
