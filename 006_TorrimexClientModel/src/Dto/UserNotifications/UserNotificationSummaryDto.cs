/*
 * Notification as read back, with audit fields from EntityDtoBase. Type arrives as plain text
 * here, not as an enum.
 */
using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.UserNotifications {
    public class UserNotificationSummaryDto : EntityDtoBase
    {
        public string Type { get; set; }

        /// <summary>
        /// JsonProperty lets Json.NET fill these private setters during deserialization, while
        /// other code can only read them.
        /// </summary>
        [JsonProperty]
        public string Subject { get; private set; }
        [JsonProperty]
        public string Body { get; private set; }

        public Guid? UserId { get; set; }
        public string UserFullName { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UserNotificationReferenceType? ReferenceType { get; set; }
        public Guid? ReferenceId { get; set; }
    }
}
