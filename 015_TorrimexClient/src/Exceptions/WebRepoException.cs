using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Torrimex.Client.Model.Responses;

namespace Torrimex.Client.Exceptions
{
    /// <summary>
    /// Base of the repo exceptions: a request the Torrimex server refused, with the messages it
    /// sent back, its status code and the request's url and payload.
    /// </summary>
    public class WebRepoException : Exception
    {
        /// <summary>
        /// The messages the server sent with the failure; empty when it sent none.
        /// </summary>
        public IList<CustomResponseMessage> ServerMessages { get; }

        /// <summary>
        /// The http status code of the failed response.
        /// </summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        /// The url of the failed request.
        /// </summary>
        public string Url { get; }

        /// <summary>
        /// The payload of the failed request.
        /// </summary>
        public string Payload { get; }

        /// <summary>
        /// Creates an exception from the server's messages, the status code, url and payload.
        /// </summary>
        public WebRepoException(IEnumerable<CustomResponseMessage> serverMessages, HttpStatusCode statusCode, string url, string payload)
            : base($"{(int)statusCode} {statusCode} from {url}: " + string.Join("; ", (serverMessages ?? Enumerable.Empty<CustomResponseMessage>()).Select(m => $"{m.ErrorCode}: {m.Message} {m.Field}".TrimEnd())))
        {
            ServerMessages = serverMessages?.ToList() ?? new List<CustomResponseMessage>();
            StatusCode = statusCode;
            Url = url;
            Payload = payload;
        }

        /// <summary>
        /// Creates an exception with a custom message.
        /// </summary>
        public WebRepoException(string message) : base(message)
        {
            ServerMessages = new List<CustomResponseMessage>();
        }

        /// <summary>
        /// Creates a default exception.
        /// </summary>
        public WebRepoException()
        {
            ServerMessages = new List<CustomResponseMessage>();
        }
    }
}
