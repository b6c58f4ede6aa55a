/*
 * Declares the minimum an agent notification event must expose: an id and a send time.
 */
using System;

namespace Navigator.SharedKernel.Integration.Dto.AgentNotificationDtos {
    public interface IAgentNotificationEvent {
        Guid EventId { get; set; }
        DateTime SentTime { get; set; }
    }
}
