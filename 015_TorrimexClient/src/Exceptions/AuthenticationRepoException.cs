/*
 * Subclass of WebRepoException that adds nothing; the base carries the server messages, status
 * code, URL and payload that RequestWithRetry logs and tests.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class AuthenticationRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Arguments go to the base unchanged.
        /// </summary>
        public AuthenticationRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public AuthenticationRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
