/*
 * Request body for creating a task with its actions and extended properties; both lists start
 * empty rather than null, and AutoComplete and AutoStart default to true when a caller leaves them
 * unset.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class AddTaskDto
    {
        public Guid? TaskScheduleId { get; set; }

        public string TaskNo { get; set; }
        public int Sequence { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Notes { get; set; }
        public DateTimeOffset? DueDate { get; set; }
        
        public Guid? PlaceId { get; set; }
        public Guid? CustomerId { get; set; }
        public Guid? ContactId { get; set; }
        public Guid? ReasonId { get; set; }
        public Guid? AssignedToUserId { get; set; }

        public bool AutoComplete { get; set; } = true;
        public bool AutoStart { get; set; } = true;
        public List<AddTaskActionDto> TaskActions { get; set; } = new List<AddTaskActionDto>();
        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        /// <summary>
        /// Nullable, yet it starts as Low, so it is null only when a caller assigns null
        /// explicitly.
        /// </summary>
        [Obsolete("Tasks no longer have a priority, use sequence as a priority indicator")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskPriorityType? Priority { get; set; } = TaskPriorityType.Low;
    }
}
