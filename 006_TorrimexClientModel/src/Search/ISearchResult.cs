/*
 * One page of entities, together with a ContinuationSearch.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Search
{
    public interface ISearchResult<T>
    {
        IList<T> Entities { get; }
        IRestSearch<T> ContinuationSearch { get; }
    }
}
