/*
 * Carries one record of an item's state change with the tag, reason and agent involved. Unlike the
 * movement history, TagType, State and AgentType are held as plain strings rather than enums.
 */
using Torrimex.Client.Model.Dto.Tags;
using System;

namespace Torrimex.Client.Model.Dto.Items
{
    public class ItemStateHistoryDetailDto
    {
        public ItemDetailDto Item { get; set; }

        public int TotalDaysInState { get; set; }

        public Guid Id { get; set; }

        public Nullable<Guid> TagId { get; set; }

        public string TagType { get; set; }

        public string TagNumber { get; set; }

        public Nullable<Guid> ReasonId { get; set; }

        public string ReasonDescription { get; set; }

        public string State { get; set; }

        /// <summary>
        /// ChangedOn is a DateTimeOffset, so the offset travels with the timestamp.
        /// </summary>
        public DateTimeOffset ChangedOn { get; set; }

        public string AgentType { get; set; }

        public Nullable<Guid> AgentId { get; set; }

        public string AgentName { get; set; }
    }
}
