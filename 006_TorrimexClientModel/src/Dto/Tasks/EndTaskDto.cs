/*
 * Request naming a task to end, with an optional end time.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class EndTaskDto
    {
        public Guid TaskId { get; set; }
        public DateTimeOffset? EndTime { get; set; }

    }
}
