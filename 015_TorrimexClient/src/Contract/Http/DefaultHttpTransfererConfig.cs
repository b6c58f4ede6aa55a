using System;
using System.Threading;

namespace Torrimex.Client.Contract.Http
{
    /// <summary>
    /// Provides a default http transferer config
    /// whose requests never time out.
    /// </summary>
    public class DefaultHttpTransfererConfig : Http.IHttpTransfererConfig
    {
        /// <summary>
        /// The time out of the http request until it errors out
        /// </summary>
        public TimeSpan RequestTimeout { get; set; } = Timeout.InfiniteTimeSpan;
    }
}
