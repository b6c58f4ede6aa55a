/*
 * Route segments for event types and event records under one service. Fixed names cover listing,
 * creating and updating, and the id methods build Get or Delete routes for a single entity.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class EventRecordUri
    {
        public static string ServiceName => "Api/EntityEventRecords";
        /// <summary>
        /// Both list routes use the GetFiltered prefix.
        /// </summary>
        public static string GetEventTypes => "GetFilteredEventTypes";
        public static string GetEventRecords => "GetFilteredEventRecords";

        public static string UpdateEventType => "UpdateEventType";
        public static string CreateEventType => "CreateEventType";

        public static string GetEventType(Guid id) => $"GetEventType/{id}";
        public static string DeleteEventType(Guid id) => $"DeleteEventType/{id}";

        public static string GetEventRecord(Guid id) => $"GetEventRecord/{id}";
        public static string DeleteEventRecord(Guid id) => $"DeleteEventRecord/{id}";
    }
}
