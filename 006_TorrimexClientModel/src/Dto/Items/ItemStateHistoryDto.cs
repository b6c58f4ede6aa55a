/*
 * Records one state change of an item, with the tag and reason involved, when it happened, how
 * many days the item spent in that state and the agent, if any, behind it.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Items
{
    /// <summary>
    /// One change of an item's state, with who or what made it.
    /// </summary>
    public class ItemStateHistoryDto
    {
        public Guid Id { get; set; }
        public Guid ItemId { get; set; }
        public string ItemName { get; set; }
        public Guid? TagId { get; set; }
        public string TagNumber { get; set; }
        public Guid? ReasonId { get; set; }
        public string ReasonDescription { get; set; }

        /// <summary>
        /// Nullable and read and written through TolerantStringEnumConverter, so a record may carry
        /// no state at all.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public ItemStateType? State { get; set; }

        public DateTimeOffset ChangedOn { get; set; }
        public int TotalDaysInState { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }
    }
}
