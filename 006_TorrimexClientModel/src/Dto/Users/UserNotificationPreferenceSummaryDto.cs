/*
 * Read view of one notification preference, with user and place names resolved next to their ids.
 * Type is nullable here, unlike in UpdateUserNotificationPreferenceDto.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Users
{
    public class UserNotificationPreferenceSummaryDto
    {
        public Guid Id { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UserNotificationType? Type { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public NotificationPreferenceTrigger? NotificationTrigger { get; set; }

        // Optional
        public Guid? UserId { get; set; }
        public string UserFullName { get; set; }

        // Optional
        public Guid? PlaceId { get; set; }
        public string PlaceName { get; set; } // will be null if All Places

        // Include child places
        public bool IncludeChildPlaces { get; set; }
    }
}
