using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Query
{
    /// <summary>
    /// A light view of one page of results: whether it holds any, the reported total and when it
    /// was fetched.
    /// </summary>
    public class QueryResultLite<T>
    {
        public QueryResultLite(IEnumerable<T> entities, long? count, DateTimeOffset fetchedAt)
        {
            AsEnumerable = entities ?? Enumerable.Empty<T>();
            TotalRecords = count ?? AsEnumerable.Count();
            LastSyncTime = fetchedAt;
        }

        public IEnumerable<T> AsEnumerable { get; }
        public bool HasResults => AsEnumerable.Any();

        /// <summary>
        /// The count the server reported, or the page size when it reported none.
        /// </summary>
        public long TotalRecords { get; }

        /// <summary>
        /// The UTC time the page was fetched.
        /// </summary>
        public DateTimeOffset LastSyncTime { get; }
    }
}
