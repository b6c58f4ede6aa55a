/*
 * Asks to start a task schedule, with an optional start time.
 */
using System;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class StartTaskScheduleDto
    {
        public Guid TaskScheduleId { get; set; }
        public DateTimeOffset? StartTime { get; set; }
    }
}
