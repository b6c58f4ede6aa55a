/*
 * Records one move of an item: the place it left and the place it reached, the tag involved, who
 * or what moved it and why, plus optional comments, reference and position.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// One move of an item from one place to another.
    /// </summary>
    public class ItemPlaceMovementHistoryDto
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// The old place is nullable while the new one is not, so a record always names where the
        /// item went but may lack where it came from.
        /// </summary>
        public Guid? OldPlaceId { get; set; }
        public string OldPlaceName { get; set; }
        public Guid NewPlaceId { get; set; }
        public string NewPlaceName { get; set; }

        /// <summary>
        /// Both the tag type and the tag number may be absent, and the type is read and written
        /// through TolerantStringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        public string TagNumber { get; set; }

        public DateTimeOffset DateMoved { get; set; }
        public Guid? MovedByUserId { get; set; }
        public string MovedByUserFullName { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
        public Guid? ReasonId { get; set; }
        public string ReasonCode { get; set; }
        public string ReasonDescription { get; set; }
        public string Comments { get; set; }
        public string ReferenceId { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
    }
}
