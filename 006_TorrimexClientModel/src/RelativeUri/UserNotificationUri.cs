/*
 * Route strings for notification calls: create, notify group, fetch own and clear all are fixed
 * segments, and ClearNotification targets one notification by its Guid.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class UserNotificationUri
    {
        public static string ServiceName { get { return "Api/UserNotifications"; } }

        public static string CreateNotification { get { return "CreateNotification"; } }
        public static string NotifyGroup { get { return "NotifyGroup"; } }
        public static string GetMyNotifications { get { return "GetMyNotifications"; } }
        public static string ClearNotifications { get { return "ClearNotifications"; } }
        /// <summary>
        /// Unlike ClearNotifications, this path names a single notification.
        /// </summary>
        public static string ClearNotification(Guid id)
        {
            return $"ClearNotification/{id}";
        }
    }
}
