/*
 * Request body for adding one action to a task; Sequence and the obsolete SequenceNumber share one
 * stored value, and the obsolete TaskType defaults to Inventory.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class AddTaskActionDto
    {
        public string ActionCode { get; set; }

        public string Description { get; set; }
        public Guid ActionTypeId { get; set; }
        /// <summary>
        /// Has no field of its own: it reads and writes SequenceNumber, so both names always hold
        /// the same number.
        /// </summary>
        public int Sequence { get => SequenceNumber; set => SequenceNumber = value; }
		public string Notes { get; set; }

        public Guid? ActionId { get; set; }

        [Obsolete("Replaced by 'Sequence' property, use that property as this will be removed in a future release")]
        public int SequenceNumber { get; set; }

        [Obsolete("Replaced by 'ActionTypeId' property, use that property as this will be removed in a future release")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskActionType TaskType { get; set; } = TaskActionType.Inventory;
    }
}
