/*
 * Update request for a task; the copy constructor starts with CopyProperties from a detail DTO,
 * then assigns each scalar field explicitly and converts actions and extended properties into
 * their write forms through their own constructors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using Melvetor.Squid.Lite.Extensions;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class UpdateTaskDto
    {
        public Guid Id { get; set; }
        /// <summary>
        /// AutoComplete and AutoStart default to true for a request built with the parameterless
        /// constructor.
        /// </summary>
        public bool AutoComplete { get; set; } = true;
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
        public bool AutoStart { get; set; } = true;

        public IList<UpdateTaskActionDto> TaskActions { get; set; } = new List<UpdateTaskActionDto>();
        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();

        /// <summary>
        /// Marked obsolete and set to Low by default; the copy constructor does not assign it
        /// explicitly.
        /// </summary>
        [Obsolete("Tasks no longer have a priority, use sequence as a priority indicator")]
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskPriorityType? Priority { get; set; } = TaskPriorityType.Low;

        public UpdateTaskDto() { }

        public UpdateTaskDto(TaskDetailDto dto)
        {
            // The explicit assignments that follow overwrite anything CopyProperties set for the
            // same names; dto must not be null.
            this.CopyProperties(dto);

            Id = dto.Id;
            TaskScheduleId = dto.TaskScheduleId;
            TaskNo = dto.TaskNo;
            Sequence = dto.Sequence;
            Name = dto.Name;
            Description = dto.Description;
            Notes = dto.Notes;
            DueDate = dto.DueDate;
            PlaceId = dto.PlaceId;
            CustomerId = dto.CustomerId;
            ContactId = dto.ContactId;
            ReasonId = dto.ReasonId;
            AssignedToUserId = dto.AssignedToUserId;
            AutoComplete = dto.AutoComplete;
            AutoStart = dto.AutoStart;
            // Each action maps to one UpdateTaskActionDto and each extended property to one
            // GenericWriteExtendedPropertyDto, in the same order, as new lists.
            TaskActions = dto.TaskActions.Select(x => new UpdateTaskActionDto(x)).ToList();
            ExtendedProperties = dto.ExtendedProperties.Select(x => new GenericWriteExtendedPropertyDto(x)).ToList();
        }
    }
}
