using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ExceptionExtensions
    {
        /// <summary>
        /// True when the exception, or one it wraps, tells that the remote end could not be
        /// reached or did not answer: socket and I/O failures, HTTP transport failures, time-outs
        /// and WebExceptions other than a protocol error (a reply with an error status).
        /// </summary>
        public static bool IsConnectivityException(this Exception e)
        {
            for (var current = e; current != null; current = current.InnerException)
            {
                if (current is WebException webException)
                {
                    return webException.Status != WebExceptionStatus.ProtocolError;
                }

                if (current is SocketException || current is HttpRequestException || current is TimeoutException || current is IOException)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
