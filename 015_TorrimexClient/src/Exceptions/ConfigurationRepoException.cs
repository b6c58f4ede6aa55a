/*
 * Subclass of WebRepoException; because it is one, RequestWithRetry reads its StatusCode and Url
 * when logging a backoff.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ConfigurationRepoException : WebRepoException
    {
        #region Public Methods

        public ConfigurationRepoException(string message) : base(message)
        {
        }
        /// <summary>
        /// Forwards all four response details unchanged to the base.
        /// </summary>
        public ConfigurationRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Methods
    }
}
