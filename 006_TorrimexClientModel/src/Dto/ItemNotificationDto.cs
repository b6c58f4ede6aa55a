/*
 * Flat notification payload that describes an item by its tag, type name and state, plus the place
 * it belongs to. Both enums are serialized through TolerantStringEnumConverter.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    public class ItemNotificationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType TagType { get; set; }
        public string TagNumber { get; set; }
        public string ItemTypeName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType State { get; set; }

        public Guid PlaceId { get; set; }
        public string PlaceName { get; set; }
    }
}
