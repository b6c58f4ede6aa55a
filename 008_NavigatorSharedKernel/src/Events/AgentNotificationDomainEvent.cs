/*
 * Domain event that names one agent, its licence type, the kind of notification and the entity
 * concerned, on top of the shared event fields that DomainEventBase stores.
 */
using System;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Events
{
    public class AgentNotificationDomainEvent : DomainEventBase
    {
        public Guid AgentId { get; set; }

        /// <summary>
        /// StringEnumConverter makes Newtonsoft write AgentType and NotificationType as enum names
        /// rather than numbers, so the payload stays valid if the enum values are renumbered.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public LicenseAgentType AgentType { get; set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public AgentNotificationType NotificationType { get; set; }

        public Guid NotificationEntityId { get; set; }

        public AgentNotificationDomainEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType, Guid agentId, LicenseAgentType agentType, AgentNotificationType notificationType, Guid notificationEntityId)
            : base(id, organisationId, sourceId, sourceType)
        {
            AgentId = agentId;
            AgentType = agentType;
            NotificationType = notificationType;
            NotificationEntityId = notificationEntityId;
        }
    }
}
