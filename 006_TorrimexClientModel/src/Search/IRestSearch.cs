/*
 * Paged search: Take, Skip, the search type and the parameter list describe a request that
 * AsRestSearch returns as one SearchCollectionDto.
 */
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Search
{
    public interface IRestSearch<T>
    {
        int Take { get; set; }
        int Skip { get; set; }
        SearchCollectionType SearchType { get; set; }
        IList<SearchParameterDto> SearchParameters { get; set; }

        SearchCollectionDto AsRestSearch();
    }
}
