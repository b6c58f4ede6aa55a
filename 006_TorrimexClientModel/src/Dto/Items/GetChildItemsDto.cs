/*
 * Query for child items of the given parents, filtered by states to include and to exclude; none
 * of its lists has a default value.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Items
{
    public class GetChildItemsDto
    {
        public List<Guid> ParentItemIds { get; set; }

        /// <summary>
        /// ItemConverterType applies the converter to each element of the list rather than to the
        /// list itself.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(TolerantStringEnumConverter))]
        public List<ItemStateType> IncludeStates { get; set; }

        [JsonProperty(ItemConverterType = typeof(TolerantStringEnumConverter))]
        public List<ItemStateType> ExcludeStates { get; set; }
    }
}
