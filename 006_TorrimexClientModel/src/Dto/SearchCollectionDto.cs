/*
 * Paged search request that holds a list of search conditions. The constructor starts with an
 * empty condition list, Skip 0 and Take 100.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto
{
    public class SearchCollectionDto
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
                       public SearchCollectionType? SearchType { get; set; }

        public IList<SearchParameterDto> SearchParameterDtos { get; set; }

        public SearchCollectionDto() {
            SearchParameterDtos = new List<SearchParameterDto>();
            Skip = 0;
            Take = 100;
        }
    }
}
