/*
 * Supplies relative route strings for the background task service: ServiceName is the base
 * segment, and the other members name actions, two of which append a Guid as a trailing path
 * segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class BackgroundTaskUri
    {
        public static string ServiceName => "Api/BackgroundTasks";

        public static string GetBackgroundTasks => "GetFilteredBackgroundTasks";

        public static string GetMyPendingBackgroundTasks => "GetMyPendingBackgroundTasks";

        public static string GetBackgroundTask(Guid id) => $"GetBackgroundTask/{id}";

        public static string GetPendingBackgroundTasksFor(Guid id) => $"GetPendingBackgroundTasksFor/{id}";
    }
}
