/*
 * A domain event with no fields beyond the base ones, so its type alone carries the meaning.
 */
using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
	public class PlaceHierarchyUpdatedEvent : DomainEventBase
	{
	    public PlaceHierarchyUpdatedEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType) : base(id, organisationId, sourceId, sourceType)
	    {
	    }
	}
}
