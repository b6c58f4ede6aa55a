/*
 * Adds no state to WebRepoException; of its three constructors, two forward arguments and one uses
 * the base default.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class EventRecordRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Response details pass unchanged to the base, which exposes StatusCode and Url to
        /// RequestWithRetry.
        /// </summary>
        public EventRecordRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public EventRecordRepoException(string message) : base(message)
        {
        }
        public EventRecordRepoException()
        {
        }

        #endregion Public Methods
    }
}
