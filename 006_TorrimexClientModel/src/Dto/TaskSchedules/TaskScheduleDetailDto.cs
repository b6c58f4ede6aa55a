/*
 * Schedule detail that adds the assigned user and place summaries, its extended properties and its
 * tasks; both lists start empty rather than null.
 */
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Dto.Tasks;
using Torrimex.Client.Model.Dto.Users;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class TaskScheduleDetailDto : TaskScheduleSummaryDto
    {
        public UserSummaryDto AssignedToUser { get; set; }

        public PlaceSummaryDto Place { get; set; }

        public IList<GenericReadExtendedPropertyDto> ExtendedProperties { get; set; } = new List<GenericReadExtendedPropertyDto>();

        public List<TaskSummaryDto> Tasks { get; set; } = new List<TaskSummaryDto>();

    }
}
