/*
 * Full item search with its results. State uses TolerantStringEnumConverter, and the dates are
 * DateTime rather than DateTimeOffset.
 */
using System;
using System.Collections.Generic;

using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Enums;

using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.ItemSearch
{
    public class ItemSearchDetailDto
    {
        public ItemSearchDetailDto()
        {
            // Starts empty rather than null, so callers can add results to a new instance
            // directly.
            SearchResults = new List<ItemSearchResultDto>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemSearchState State { get; set; }
        public string SearchTemplate { get; set; }
        public List<ItemSearchResultDto> SearchResults { get; set; }
        public string Comments { get; set; }
    }
}
