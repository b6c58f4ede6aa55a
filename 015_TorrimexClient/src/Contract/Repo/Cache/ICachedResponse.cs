using System;

namespace Torrimex.Client.Contract.Repo.Cache
{
    /// <summary>
    /// Response from a Op Queue Action.
    /// </summary>
    /// <typeparam name="TData">The type of Entity retuened from the Op.</typeparam>
    public interface ICachedResponse<out TData>
    {
        /// <summary>
        /// The Data retrieved from a Op. This won't be available if the operation was stored in the cache.
        /// </summary>
        TData Data { get; }

        /// <summary>
        /// Has the operation been uploaded to the server.
        /// </summary>
        bool Uploaded { get; }

        /// <summary>
        /// Has the operation is appended to the cache.
        /// </summary>
        bool Cached { get; }

        /// <summary>
        /// Exception provided when operation to server failed.
        /// </summary>
        Exception Error { get; }

    }
}
