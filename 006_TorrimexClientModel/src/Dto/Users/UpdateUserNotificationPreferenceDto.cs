/*
 * One notification preference a user submits: a notification type, an optional trigger, an
 * optional place, and whether that place's child places are included. Id is nullable.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Users
{
    public class UpdateUserNotificationPreferenceDto
    {
        public Guid? Id { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public UserNotificationType Type { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public NotificationPreferenceTrigger? NotificationTrigger { get; set; }

        //optional
        public Guid? PlaceId { get; set; }

        // Include child places
        public bool IncludeChildPlaces { get; set; }
    }
}
