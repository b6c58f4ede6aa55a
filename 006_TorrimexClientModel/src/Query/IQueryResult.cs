using System.Collections.Generic;

namespace Torrimex.Client.Model.Query
{
    /// <summary>
    /// Count is null when the total was not requested or returned.
    /// </summary>
    public interface IQueryResult<T>
    {
        IList<T> Entities { get; }
        /// <summary>
        /// Holds the query for the next page; no more pages are expected when it is null.
        /// </summary>
        IRestQuery<T> ContinuationQuery { get; }
        long? Count { get; }
        /// <summary>
        /// The query this page answered, when it is known.
        /// </summary>
        IRestQuery<T> OriginalQuery { get; }
        QueryResultLite<T> Lite { get; }
    }
}
