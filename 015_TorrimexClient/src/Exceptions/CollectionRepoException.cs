/*
 * WebRepoException subclass with three constructors that each defer to a base constructor and add
 * no state of their own.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class CollectionRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Relies on the base parameterless constructor, so no message or status is set here.
        /// </summary>
        public CollectionRepoException()
        {
        }
        public CollectionRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public CollectionRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
