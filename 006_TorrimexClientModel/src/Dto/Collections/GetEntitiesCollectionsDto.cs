/*
 * Filters the collections linked to one entity, given by id and TemplateFor type, by collection
 * state, an optional template id and four optional date bounds.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class GetEntitiesCollectionsDto
    {
        // entity
        public Guid EntityId { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateFor EntityType { get; set; }
        // collection state
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public CollectionState CollectionState { get; set; }
        // collection type
        public Guid? TemplateId { get; set; }

        // collection Datetime filters
        public DateTime? StartBefore { get; set; }
        /// <summary>
        /// Each bound is a nullable DateTime that may be left null, unlike the DateTimeOffset dates
        /// on CollectionSummaryDto.
        /// </summary>
        public DateTime? StartAfter { get; set; }
        public DateTime? EndBefore { get; set; }
        public DateTime? EndAfter { get; set; }
    }
}
