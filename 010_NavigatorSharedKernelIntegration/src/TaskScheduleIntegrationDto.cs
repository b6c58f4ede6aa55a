/*
 * Carries a task schedule run between systems, with its timing, status, assigned user, reason,
 * place, free attributes and task summaries. The two collections start out empty, so a new
 * instance can be filled without creating them first.
 */
using System;
using System.Collections.Generic;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos {
    public class TaskScheduleIntegrationDto : EntityIntegrationDtoBase{

        public Guid Id { get; set; }
        public string ScheduleNo { get; set; }
        public string RunNo { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The run date and the start and end times are nullable, so a schedule can be sent before
        /// it has run or finished.
        /// </summary>
        public DateTimeOffset? RunDate { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public string Status { get; set; }
        public UserIntegrationDto AssignedToUser { get; set; }
        public ReasonIntegrationDto Reason { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Starts as an empty list, but the public setter can still replace it with null.
        /// </summary>
        public IList<IntegrationExtendedProperty> ExtendedProperties { get; set; } = new List<IntegrationExtendedProperty>();
        public string Attribute1 { get; set; }
        public string Attribute2 { get; set; }
        public string Attribute3 { get; set; }
        public bool AutoComplete { get; set; }
        public bool AutoStart { get; set; }
        /// <summary>
        /// Task summaries likewise start empty and can still be reassigned.
        /// </summary>
        public List<TaskIntegrationSummaryDto> Tasks { get; set; }=new List<TaskIntegrationSummaryDto>();
    }
}
