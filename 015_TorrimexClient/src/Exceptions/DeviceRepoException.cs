/*
 * Subclass of WebRepoException that adds nothing; its two constructors map to the base's
 * response-detail and message-only forms.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class DeviceRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Example: RequestWithRetry retries a 429 status passed here even with retryOnAnyWebError
        /// false, because 429 is the retry code used when no list is given.
        /// </summary>
        public DeviceRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public DeviceRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
