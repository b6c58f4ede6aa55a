/*
 * A domain event that names a user and carries an IsFromAuthorization flag; the base fields are
 * passed through unchanged.
 */
using Navigator.SharedKernel.Enums;
using System;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
    public class UserVisibilityUpdateRequestEvent : DomainEventBase
	{
        public Guid UserId { get; set; }
        public bool IsFromAuthorization { get; set; }
        public UserVisibilityUpdateRequestEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType) : base(id, organisationId, sourceId, sourceType)
        {
        }
    }
}
