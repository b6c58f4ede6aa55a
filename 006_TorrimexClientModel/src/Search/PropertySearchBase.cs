/*
 * Base for typed searches that keeps the paging window, search type and parameter list and turns
 * them into a SearchCollectionDto for a request. SearchType stays at its enum default unless a
 * caller sets it, and ItemSearch does not set it.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Search
{
    public abstract class PropertySearchBase<T> : IRestSearch<T>
    {
        public int Take { get; set; }
        public int Skip { get; set; }
        public SearchCollectionType SearchType { get; set; }
        public IList<SearchParameterDto> SearchParameters { get; set; }

        /// <summary>
        /// Builds a new DTO from the current values on each call, so calling it again after Next
        /// has advanced Skip produces the request for the next page.
        /// </summary>
        public SearchCollectionDto AsRestSearch()
        {
            var restQuery = new SearchCollectionDto();
            restQuery.Skip = this.Skip;
            restQuery.Take = this.Take;
            restQuery.SearchType = this.SearchType;
            restQuery.SearchParameterDtos = this.SearchParameters;
            return restQuery;
        }
    }
}
