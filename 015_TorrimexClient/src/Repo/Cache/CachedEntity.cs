/*
 * Carries cached data between the repository layers. CachedEntity pairs a settable id and entity
 * with a free-form extra string. WebRepoCacheResult is read-only once built and reports the data,
 * whether it was uploaded, whether it was cached, and an optional error.
 */
using System;
using Torrimex.Client.Contract.Repo.Cache;

// ReSharper disable MemberHidesStaticFromOuterClass

namespace Torrimex.Client.Repo.Cache
{
    public class CachedEntity<T> : ICachedEntity<T>
    {
        public CachedEntity(string id, T entity, string extra)
        {
            Id = id;
            Entity = entity;
            Extra = extra;
        }
        public string Id { get; set; }
        public T Entity { get; set; }
        public string Extra { get; set; }
    }

    public class WebRepoCacheResult<TData> : ICachedResponse<TData>
    {
        /// <summary>
        /// Error defaults to null, so callers that succeed can omit it.
        /// </summary>
        public WebRepoCacheResult(TData data, bool uploaded, bool cached, Exception error = null)
        {
            Data = data;
            Uploaded = uploaded;
            Cached = cached;
            Error = error;
        }

        public TData Data { get; }
        public bool Uploaded { get; }
        public bool Cached { get; }
        public Exception Error { get; }
    }
}
