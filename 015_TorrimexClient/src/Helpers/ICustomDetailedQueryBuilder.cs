/*
 * Turns an advanced-search query DTO, a name-to-property lookup and a time-zone offset string into
 * one query string.
 */
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.AdvancedSearch;
using Navigator.SharedKernel;

namespace Torrimex.Client.Helpers
{
    public interface ICustomDetailedQueryBuilder
    {
		string BuildAdvancedSearchQuery(CustomDetailedQueryDto queryDto, IDictionary<string, SearchProperty> lookup, string timeZoneOffset);
    }
}
