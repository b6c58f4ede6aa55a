/*
 * Defines paged searching: IRestSearch holds the Skip/Take window, the search type and the
 * parameters and converts them to a SearchCollectionDto, while ISearchResult pairs one page of
 * entities with the search for the following page.
 */
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Search
{
    public interface ISearchResult<T>
    {
        IList<T> Entities { get; }
        IRestSearch<T> ContinuationSearch { get; }
    }

    public interface IRestSearch<T>
    {
        int Take { get; set; }
        int Skip { get; set; }
        SearchCollectionType SearchType { get; set; }
        IList<SearchParameterDto> SearchParameters { get; set; }
        SearchCollectionDto AsRestSearch();
    }
}
