/*
 * Domain event that carries an Email payload, and its constructor leaves EmailData null until a
 * caller sets it.
 */
using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Events
{
    public class EmailFiredEvent : DomainEventBase
    {
        public EmailFiredEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType)
            : base(id, organisationId, sourceId, sourceType)
        {
        }

        public Email EmailData { get; set; }
    }
}
