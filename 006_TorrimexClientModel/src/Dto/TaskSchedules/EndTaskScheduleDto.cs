/*
 * Asks to end a task schedule, with an optional end time.
 */
using System;

namespace Torrimex.Client.Model.Dto.TaskSchedules
{
    public class EndTaskScheduleDto
    {
        public Guid TaskScheduleId { get; set; }
        public DateTimeOffset? EndTime { get; set; }
    }
}
