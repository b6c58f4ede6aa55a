/*
 * Request to notify the members of a notification group, with type, subject, body, an optional
 * reference to a record and an email flag. ReferenceType and ReferenceId are nullable, so a
 * notification can point at no record.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.UserNotifications
{
    public class AddGroupUserNotificationDto
    {
        public Guid NotificationGroupId { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UserNotificationType Type { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UserNotificationReferenceType? ReferenceType { get; set; }
        public Guid? ReferenceId { get; set; }

        public bool NotifyByEmail { get; set; }
    }
}
