/*
 * Message pairing a domain event type name with DomainEventDto text.
 */
namespace Navigator.SharedKernel.InternalMessaging
{
    public class ReplayDomainEventMessage
    {
        public string DomainEventType { get; set; }
        public string DomainEventDto { get; set; }
    }
}
