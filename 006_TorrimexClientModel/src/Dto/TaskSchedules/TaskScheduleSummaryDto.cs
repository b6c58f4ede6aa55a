/*
 * Read view of a task schedule: numbers, description, planned run date, actual start and end
 * times, status, notes, the assigned user, place and reason each as an identifier with a display
 * name, three free attributes, and the auto-complete and auto-start flags.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using System;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class TaskScheduleSummaryDto : EntityDtoBase
    {
        public string ScheduleNo { get; set; }
        public string RunNo { get; set; }
        public string Description { get; set; }
        public DateTimeOffset? RunDate { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        /// <summary>
        /// Status is not nullable, so when it is absent from the JSON it keeps the enum's default
        /// value.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskScheduleStatus Status { get; set; }
        public string Notes { get; set; }

        public Guid? AssignedToUserId { get; set; }
        public string AssignedToUserName { get; set; }
        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; }
        public Guid? ReasonId { get; set; }
        public string ReasonDescription { get; set; }

        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public bool AutoComplete { get; set; }
        public bool AutoStart { get; set; }
    }
}
