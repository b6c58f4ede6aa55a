/*
 * Request naming a task to start, with an optional start time.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class StartTaskDto
    {
        public Guid TaskId { get; set; }
        public DateTimeOffset? StartTime { get; set; }

    }
}
