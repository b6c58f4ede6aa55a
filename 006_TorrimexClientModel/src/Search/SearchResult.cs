/*
 * Stores one page of results: the constructor copies the entities into a new list with ToList and
 * keeps the continuation search, which AsSearchResult sets to null on the last page.
 */
using System.Collections.Generic;
using System.Linq;

namespace Torrimex.Client.Model.Search
{
    public class SearchResult<T> : ISearchResult<T>
    {
        public SearchResult(IEnumerable<T> entities, IRestSearch<T> continuationSearch)
        {
            Entities = entities.ToList();
            ContinuationSearch = continuationSearch;
        }
        public IList<T> Entities { get; }
        public IRestSearch<T> ContinuationSearch { get;  }
    }
}
