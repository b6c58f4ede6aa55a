/*
 * Carries one record of an item moving from one place to another: the item, the old and new
 * places, when and by whom, the agent and reason involved, and an optional position. The two enum
 * properties are serialized through TolerantStringEnumConverter.
 */
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Tags;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Conversion;
using System;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ItemPlaceMovementHistoryDetailDto
    {
        public Guid Id { get; set; }

        public ItemDetailDto Item { get; set; }

        public PlaceDetailDto OldPlace { get; set; }

        public PlaceDetailDto NewPlace { get; set; }


        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TagType? TagType { get; set; }
        public string TagNumber { get; set; }

        public DateTime DateMoved { get; set; }

        /// <summary>
        /// The user id and full name are separate, nullable-friendly fields, so a move can carry a
        /// name without an id or neither.
        /// </summary>
        public Guid? MovedByUserId { get; set; }
        public string MovedByUserFullName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SourceType? AgentType { get; set; }

        public Guid? AgentId { get; set; }

        public string AgentName { get; set; }

        public Guid? ReasonId { get; set; }

        public string ReasonCode { get; set; }

        public string ReasonDescription { get; set; }

        /// <summary>
        /// ReasonName has no storage of its own, so reading or writing it acts directly on
        /// ReasonDescription.
        /// </summary>
        [Obsolete("Maintained for backwards compatibility, use ReasonDescription")]
        public string ReasonName { get { return ReasonDescription; } set { ReasonDescription = value; } }

        public string Comments { get; set; }

        public string ReferenceId { get; set; }

        /// <summary>
        /// Latitude and Longitude are independently nullable, so a record may carry neither, one,
        /// or both.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

    }
}
