/*
 * Route segments for task schedules. They cover listing, create, update, start, end and cancel,
 * per-id get and delete, and a deleted-since lookup keyed by ticks.
 */
namespace Torrimex.Client.Model.Uri
{
    using System;

    public static class TaskScheduleUri
    {
        #region Fields

        public static string ServiceName => "Api/TaskSchedules";

        public static string GetTaskSchedules => "GetFilteredTaskSchedules";
        /// <summary>
        /// The short property names map to full segments; for example, Create gives
        /// CreateTaskSchedule.
        /// </summary>
        public static string Create => "CreateTaskSchedule";
        public static string Update => "UpdateTaskSchedule";

        public static string GetMyTaskSchedules => "GetMyTaskSchedules";
        public static string GetMyOpenTaskScheduleCount => "GetMyOpenTaskScheduleCount";

        /// <summary>
        /// Start, End and Cancel are fixed segments with no id in the path.
        /// </summary>
        public static string Start => "StartTaskSchedule";
        public static string End => "EndTaskSchedule";
        public static string Cancel => "CancelTaskSchedule";

        public static string GetTaskSchedule(Guid id) => $"GetTaskSchedule/{id}";
        public static string DeleteTaskSchedule(Guid id) => $"DeleteTaskSchedule/{id}";

        /// <summary>
        /// A null ticks yields the literal GetDeletedTaskSchedules/null, and ticks 0 gives
        /// GetDeletedTaskSchedules/0.
        /// </summary>
        public static string GetDeletedTaskSchedules(long? ticks)
        {
            if (ticks == null)
            {
                return $"GetDeletedTaskSchedules/null";
            }

            return $"GetDeletedTaskSchedules/{ticks}";
        }

        #endregion
    }
}
