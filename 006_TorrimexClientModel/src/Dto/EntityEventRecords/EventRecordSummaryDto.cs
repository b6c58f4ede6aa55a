/*
 * Flat view of one recorded event: the item or sku it concerns, an optional person, place,
 * collection, tag and agent, plus the event type, comments and when it was recorded. Most links
 * are nullable, while EventTypeId and RecordedOn always carry a value.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.EntityEventRecords
{
    public class EventRecordSummaryDto : EntityDtoBase
    {
        #region Source Entity Properties for Item Scoped Events

        public Guid? ItemId { get; set; }
        public string ItemName { get; set; }

        public string AssetNumber { get; set; }

        #endregion

        #region Source Entity Properties for Sku Scoped Events

        public Guid? SkuId { get; set; }
        public string SkuName { get; set; }
        public string SkuNumber { get; set; }
        public string BarcodeNumber { get; set; }

        #endregion

        public Guid? PersonId { get; set; }
        public string PersonFullName { get; set; }

        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }

        public Guid? CollectionId { get; set; }
        public string CollectionName { get; set; }

        public Guid EventTypeId { get; set; }
        public string EventName { get; set; }


        public string Comments { get; set; }
        public string ReferenceId { get; set; }

        public Guid? TagId { get; set; }
        public string TagNumber { get; set; }

        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }

        /// <summary>
        /// Nullable, so a record without an agent can leave this unset; read and written through
        /// TolerantStringEnumConverter.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public SourceType? AgentType { get; set; }

        /// <summary>
        /// Non-nullable here, unlike RecordedOn on AddEventRecordDto.
        /// </summary>
        public DateTime RecordedOn { get; set; }
    }
}
