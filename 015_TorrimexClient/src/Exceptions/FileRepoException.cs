/*
 * WebRepoException subclass with forwarding constructors only, letting callers catch this type
 * apart from sibling repo exceptions.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class FileRepoException : WebRepoException
    {
        #region Public Methods

        public FileRepoException(string message) : base(message)
        {
        }
        /// <summary>
        /// All four arguments go straight to the base constructor.
        /// </summary>
        public FileRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }

        #endregion Public Methods
    }
}
