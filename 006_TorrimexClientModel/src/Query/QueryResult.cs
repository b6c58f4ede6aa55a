/*
 * Holds one page of results as a new list (empty for null input), together with the continuation
 * query, an optional total count, and a lite snapshot of that same list stamped with the current
 * UTC time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Query
{
    public class QueryResult<T> : IQueryResult<T>
    {
        public QueryResult(IEnumerable<T> entities, IRestQuery<T> continuationQuery, long? count = null)
        {
            Entities = entities?.ToList() ?? new List<T>();
            ContinuationQuery = continuationQuery;
            Count = count;
            // Receives the continuation instance as well.
            OriginalQuery = continuationQuery;
            Lite = new QueryResultLite<T>(Entities, count, DateTimeOffset.UtcNow);
        }

        public long? Count { get; }
        public IList<T> Entities { get; }
        public IRestQuery<T> ContinuationQuery { get; }
        public IRestQuery<T> OriginalQuery { get; }
        public QueryResultLite<T> Lite { get; }
    }
}
