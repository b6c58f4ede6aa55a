/*
 * Two notification events: an agent status change carrying its new status and the affected agents,
 * and a sealed integration event addressed to a list of listener agents.
 */
using System;
using System.Collections.Generic;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;

namespace Navigator.SharedKernel.Events
{
    public class AgentStatusNotificationEvent : DomainEventBase
    {
        public AgentStatusNotificationEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType, string newStatus)
            : base(id, organisationId, sourceId, sourceType)
        {
            // Starting with an empty list lets callers add affected agents without a null check.
            // ChangeType is not set here and holds the enum's default value.
            AffectedAgents = new List<Guid>();
            NewStatus = newStatus;
        }

        public string NewStatus { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DomainEventAlertType ChangeType { get; set; }

        public IList<Guid> AffectedAgents { get; set; }
    }

    public sealed class OutboundIntegrationEvent : Navigator.SharedKernel.Events.NotificationEvents.InternalSystemEventNotification, IIntegrationDomainEvent
    {
        public OutboundIntegrationEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType)
        : base(id, organisationId, sourceId, sourceType)
        {
            ListenerAgents = new List<Guid>();
        }

        public IList<Guid> ListenerAgents { get; set; }
    }
}
