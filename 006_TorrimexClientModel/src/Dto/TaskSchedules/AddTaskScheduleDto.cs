/*
 * Request to create a task schedule with its numbers, run date, assignee, place, reason, notes,
 * three free attributes and extended properties.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class AddTaskScheduleDto
    {
        /// <summary>
        /// AutoComplete and AutoStart default to true unless the caller clears them.
        /// </summary>
        public bool AutoComplete { get; set; } = true;
        public bool AutoStart { get; set; } = true;
        public string ScheduleNo { get; set; }
        public string RunNo { get; set; }
        public string Description { get; set; }
        public DateTimeOffset? RunDate { get; set; }
        public Guid? AssignedToUserId { get; set; }
        public Guid? PlaceId { get; set; }
        public Guid? ReasonId { get; set; }
        public string Notes { get; set; }
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        /// <summary>
        /// Starts empty, so extended properties can be added without a null check.
        /// </summary>
        public List<GenericWriteExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericWriteExtendedPropertyDto>();
    }
}
