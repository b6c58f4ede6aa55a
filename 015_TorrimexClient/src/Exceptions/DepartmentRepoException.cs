/*
 * WebRepoException subclass with no members beyond its constructors, so catch blocks can target it
 * while base handling still applies.
 */
using Torrimex.Client.Model.Responses;
using System.Collections.Generic;
using System.Net;

namespace Torrimex.Client.Exceptions
{
    public class DepartmentRepoException : WebRepoException
    {
        #region Public Methods

        /// <summary>
        /// Sets nothing; the base default constructor runs.
        /// </summary>
        public DepartmentRepoException()
        {
        }
        /// <summary>
        /// Forwards the four response details to the base.
        /// </summary>
        public DepartmentRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload) : base(serverMessages, statusCode, url, payload)
        {
        }
        public DepartmentRepoException(string message) : base(message)
        {
        }

        #endregion Public Methods
    }
}
