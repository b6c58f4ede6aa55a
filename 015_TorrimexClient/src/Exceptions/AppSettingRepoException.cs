/*
 * Thin WebRepoException subclass; its own type lets a catch block single it out, while
 * RequestWithRetry still handles it through the base.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class AppSettingRepoException : WebRepoException
    {
        #region Public Methods

        public AppSettingRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        /// <summary>
        /// Text-only form; no status code or URL is supplied here.
        /// </summary>
        public AppSettingRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
