/*
 * Lists the notification ids to clear; the list is null until set.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.UserNotifications
{
    public class ClearNotificationDto
    {
        public List<Guid> NotificationIds { get; set; }
    }
}
