using System;

namespace Torrimex.Client.Contract.Http
{
    /// <summary>
    /// Timeout setting for HTTP requests made by the transferer.
    /// </summary>
    public interface IHttpTransfererConfig
    {
        /// <summary>
        /// Time out of http request.
        /// </summary>
        TimeSpan RequestTimeout { get; set; }
    }
}
