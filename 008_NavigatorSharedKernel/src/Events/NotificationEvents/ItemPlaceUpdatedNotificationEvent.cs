/*
 * A domain event that names an item and a movement history record, passing the Id and origin
 * through to DomainEventBase unchanged.
 */
using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
    public class ItemPlaceUpdatedNotificationEvent : DomainEventBase
    {
        public ItemPlaceUpdatedNotificationEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType) : base(id, organisationId, sourceId, sourceType)
        {
        }

        public Guid ItemId { get; set; }
        public Guid MovementHistoryId { get; set; }
    }
}
