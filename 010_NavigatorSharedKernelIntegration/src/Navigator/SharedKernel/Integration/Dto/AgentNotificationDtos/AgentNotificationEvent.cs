/*
 * Defines a notification event sent to one agent, identified by event and agent ids, with a type,
 * a send time and an untyped payload. The constructor sets everything except Payload.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Navigator.SharedKernel.Integration.Dto.AgentNotificationDtos {
    public class AgentNotificationEvent : IAgentNotificationEvent {
        public Guid EventId { get; set; }
        public DateTime SentTime { get; set; }
        public Guid AgentId { get; set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public AgentNotificationType NotificationType { get; set; }

        public object Payload { get; set; }
        /// <summary>
        /// The event time becomes SentTime, and Payload stays null until a caller assigns it.
        /// </summary>
        public AgentNotificationEvent(Guid eventId, Guid agentId, AgentNotificationType notificationType ,DateTime dateTimeOfEvent ) {
            EventId = eventId;
            AgentId = agentId;
            NotificationType = notificationType;
            SentTime = dateTimeOfEvent;
        }
    }
}
