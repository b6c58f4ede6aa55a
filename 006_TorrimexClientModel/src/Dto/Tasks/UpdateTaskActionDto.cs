/*
 * Request body for updating a task action, buildable from a ReadTaskActionDto so an edit can start
 * from what was read; Sequence forwards to the obsolete SequenceNumber.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class UpdateTaskActionDto
    {
        public UpdateTaskActionDto()
        {

        }
        /// <summary>
        /// Copies seven fields; status, action type lookup, action name and the obsolete read
        /// fields are not carried over, and TaskType keeps its Inventory default instead of the
        /// read value. A null dto throws.
        /// </summary>
        public UpdateTaskActionDto(ReadTaskActionDto dto)
        {
            this.Id = dto.Id;
            this.ActionCode = dto.ActionCode;
            this.Sequence = dto.Sequence;
            this.ActionTypeId = dto.ActionTypeId;
            this.ActionId = dto.ActionId;
            this.Notes = dto.Notes;
            this.Description = dto.Description;
        }

        public Guid? Id { get; set; }

        public string ActionCode { get; set; }

        public int Sequence { get => SequenceNumber; set => SequenceNumber = value; }

        public Guid ActionTypeId { get; set; }

        public string Notes { get; set; }

        public Guid? ActionId { get; set; }

        public string Description { get; set; }

        [Obsolete("Replaced by 'Sequence' property, use that property as this will be removed in a future release")]
        public int SequenceNumber { get; set; }

        [Obsolete("Replaced by 'ActionTypeId' property, use that property as this will be removed in a future release")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskActionType TaskType { get; set; } = TaskActionType.Inventory;
    }
}
