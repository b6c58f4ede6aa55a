/*
 * Request naming a task to cancel, with an optional end time.
 */
using System;

namespace Torrimex.Client.Model.Dto.Tasks
{
    public class CancelTaskDto
    {
        public Guid TaskId { get; set; }
        public DateTimeOffset? EndTime { get; set; }

    }
}
