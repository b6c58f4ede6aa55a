/*
 * Request to set an item's multiplier, identified by ItemId or TagNumber. TagType is non-nullable
 * here, and Multiplier may be null.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class UpdateItemMultiplierDto
    {
        public Guid? ItemId { get; set; }
        public string TagNumber { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType TagType { get; set; }
        public decimal? Multiplier { get; set; }
    }
}
