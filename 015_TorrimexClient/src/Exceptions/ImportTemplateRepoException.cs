/*
 * Subclass of WebRepoException that adds no members; when retries run out, RequestWithRetry
 * returns it inside an error result rather than rethrowing it.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class ImportTemplateRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Forwards response details to the base.
        /// </summary>
        public ImportTemplateRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public ImportTemplateRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
