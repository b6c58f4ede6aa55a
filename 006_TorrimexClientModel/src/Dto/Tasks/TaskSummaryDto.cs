/*
 * Read model of a task as listed or summarized; each linked record appears as an Id with a display
 * name beside it, and three obsolete names forward to Notes, StartTime and EndTime.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.Tasks
{
	public class TaskSummaryDto : EntityDtoBase
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public Guid? TaskScheduleId { get; set; }
        public string TaskScheduleNo { get; set; }

		public string TaskNo { get; set; }

		public int Sequence { get; set; }

		public string Notes { get; set; }

		[JsonConverter(typeof(TolerantStringEnumConverter))]
		public TaskMasterState Status { get; set; }

		public DateTimeOffset? DueDate { get; set; }

        public DateTimeOffset? StartTime { get; set; }

        public DateTimeOffset? EndTime { get; set; }

        public Guid? AssignedToUserId { get; set; }

        public string AssignedToUserFullName { get; set; }

        public Guid? CompletedByUserId { get; set; }

        public string CompletedByUserFullName { get; set; }


        public Guid? PlaceId { get; set; }

        public string PlaceName { get; set; }

        public Guid? CustomerId { get; set; }

        public string CustomerName { get; set; }
        public Guid? ContactId { get; set; }

        public string ContactFullName { get; set; }
        public Guid? ReasonId { get; set; }

        public string ReasonDescription { get; set; }


        /// <summary>
        /// Unlike AddTaskDto these flags carry no default, so they read false when the payload
        /// omits them.
        /// </summary>
        public bool AutoComplete { get; set; }
		public bool AutoStart { get; set; }

        /// <summary>
        /// Nullable with no default here, unlike AddTaskDto where Priority starts as Low;
        /// PriorityNo is a separate optional number.
        /// </summary>
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TaskPriorityType? Priority { get; set; }

        public int? PriorityNo { get; set; }

		/// <summary>
		/// These aliases store nothing of their own, so setting DateStarted changes StartTime and
		/// the reverse; serialized output carries both names.
		/// </summary>
		[Obsolete("Replaced by 'Notes' property, use that property as this will be removed in a future release")]
		public string Comments { get => Notes; set => Notes = value; }

		[Obsolete("Replaced by 'StartTime' property, use that property as this will be removed in a future release")]
		public DateTimeOffset? DateStarted { get => StartTime; set => StartTime = value; }

		[Obsolete("Replaced by 'EndTime' property, use that property as this will be removed in a future release")]
		public DateTimeOffset? DateCompleted { get => EndTime; set => EndTime = value; }
	}
}
