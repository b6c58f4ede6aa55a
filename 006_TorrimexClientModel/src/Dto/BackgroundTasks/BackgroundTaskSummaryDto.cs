/*
 * Read model of a queued background task: its ids, the user or agent linked to it, its type, state
 * and timing, and any error log reference.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.BackgroundTasks
{
    public class BackgroundTaskSummaryDto
    {
        public Guid Id { get; set; }
        public Guid? MessageId { get; set; }
        public Guid? TargetId { get; set; }
        public Guid? UserId { get; set; }
        public string UserName { get; set; }
        public Guid? AgentId { get; set; }
        public string AgentName { get; set; }

        /// <summary>
        /// Both enums pass through TolerantStringEnumConverter when serialised.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public BackgroundTaskType TaskType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public BackgroundTaskState TaskState { get; set; }

        /// <summary>
        /// QueuedTime always holds a value, while StartTime and EndTime may be null.
        /// </summary>
        public DateTimeOffset QueuedTime { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public Guid? ErrorLogId { get; set; }
    }
}
