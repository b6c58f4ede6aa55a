/*
 * Route segments for tasks. They use the same short Create, Update, Start, End and Cancel names as
 * task schedules but map them to task-specific segments, and they add status updates and task
 * media.
 */
using System;

namespace Torrimex.Client.Model.Uri
{
    public static class TaskUri
    {
        #region Fields

        public static string ServiceName => "Api/Tasks";

        public static string GetTasks => "GetFilteredTasks";
        public static string Create => "CreateTask";
        public static string Update => "UpdateTask";

        public static string GetMyTasks => "GetMyTasks";
        public static string GetMyOpenTaskCount => "GetMyOpenTaskCount";

        public static string UpdateTaskStatus => "UpdateTaskStatus";
        public static string UpdateTaskActionStatus => "UpdateTaskActionStatus";

        /// <summary>
        /// Start, End and Cancel carry no id in the path.
        /// </summary>
        public static string Start => "StartTask";
        public static string End => "EndTask";
        public static string Cancel => "CancelTask";

        public static string GetTask(Guid id) => $"GetTask/{id}";
        public static string DeleteTask(Guid id) => $"DeleteTask/{id}";

        /// <summary>
        /// These media segments have the same text as in PlaceUri; only ServiceName differs between
        /// the two classes.
        /// </summary>
        public static string UploadMedia => "UploadMedia";

        /// <summary>
        /// The task id comes first, then the media id.
        /// </summary>
        public static string DeleteMedia(Guid id, Guid mediaId) => $"deletemedia/{id}/{mediaId}";

        public static string SetPrimaryImage(Guid id, Guid mediaId) => $"setprimaryimage/{id}/{mediaId}";

        #endregion
    }
}
