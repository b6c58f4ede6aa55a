/*
 * WebRepoException subclass with no extra state, so every constructor only forwards to the base.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class AgentRepoException : WebRepoException
    {
        #region Public Constructors

        public AgentRepoException(string message) : base(message)
        {
        }

        /// <summary>
        /// The status code given here is what RequestWithRetry compares against its retry list,
        /// which is 429 by default.
        /// </summary>
        public AgentRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Constructors
    }
}
