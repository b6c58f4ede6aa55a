/*
 * Advances paging and wraps a fetched page; a page exactly as long as Take may not be the last, so
 * it is given a continuation search.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Search
{
    public static class SearchExtensions
    {
        public static IRestSearch<T> Next<T>(this IRestSearch<T> query)
        {
            // Changes the given instance and returns it rather than a copy; for example Skip 0 and
            // Take 100 become Skip 100.
            query.Skip = query.Skip + query.Take;
            return query;
        }

        public static ISearchResult<T> AsSearchResult<T>(this IList<T> entities, IRestSearch<T> query)
        {
            // A shorter page, including an empty one, ends paging with a null continuation, so a
            // total that is an exact multiple of Take needs one extra, empty fetch.
            if (entities.Count == query.Take)
            {
                var continuationQuery = query.Next();
                return new SearchResult<T>(entities, continuationQuery);
            }

            return new SearchResult<T>(entities, null);
        }
    }
}
