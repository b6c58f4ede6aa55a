/*
 * Read model of one task action as returned for a task; the current properties hold the data,
 * three obsolete names forward to them, and the other obsolete fields stand alone.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class ReadTaskActionDto
    {
        public Guid Id { get; set; }

        public string ActionCode { get; set; }

        public string Description { get; set; }

        public int Sequence { get; set; }

        public Guid ActionTypeId { get; set; }
        /// <summary>
        /// Lookup of the action type whose SystemType and Type feed ToSystemTaskActionType.
        /// </summary>
        public TaskActionTypeLookupDto ActionType { get; set; }

        public string Notes { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskActionState Status { get; set; }

        public Guid? ActionId { get; set; }

        public string ActionName { get; set; }

        /// <summary>
        /// The three forwarding aliases store nothing; with Newtonsoft both old and new names are
        /// written, and when incoming JSON holds both, whichever is applied later wins.
        /// </summary>
        [Obsolete("Replaced by 'Sequence' property, use that property as this will be removed in a future release")]
        public int SequenceNumber { get => Sequence; set => Sequence = value; }

        [Obsolete("Replaced by 'Notes' property, use that property as this will be removed in a future release")]
        public string Comments { get => Notes; set => Notes = value; }

        [Obsolete("Replaced by 'ActionName' property, use that property as this will be removed in a future release")]
        public string ActionDescription { get => ActionName; set => ActionName = value; }

        [Obsolete]
        public DateTimeOffset? DateCompleted { get; set; }

        [Obsolete]
        public Guid? AssignedToUserId { get; set; }

        [Obsolete]
        public string AssignedToUserFullName { get; set; }

        [Obsolete]
        public Guid? CompletedByUserId { get; set; }

        [Obsolete]
        public string CompletedByUserFullName { get; set; }

        /// <summary>
        /// Defaults to Order here, whereas the add and update DTOs default TaskType to Inventory.
        /// </summary>
        [Obsolete("Replaced by 'ActionType' property, use that property as this will be removed in a future release")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskActionType TaskType { get; set; } = TaskActionType.Order;
    }
}
