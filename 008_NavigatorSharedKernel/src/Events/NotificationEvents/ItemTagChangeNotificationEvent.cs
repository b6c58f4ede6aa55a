/*
 * A system event for an item's tag change that also implements IIntegrationDomainEvent. The
 * constructor sets EventType to ItemTagChanged and starts ListenerAgents as an empty list.
 * OldTagId and HistoryId stay null unless set.
 */
using System;
using Navigator.SharedKernel.Enums;
using System.Collections.Generic;
using Navigator.SharedKernel.Interfaces;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
	public class ItemTagChangeNotificationEvent : SystemEventBase, IIntegrationDomainEvent
    {
        public ItemTagChangeNotificationEvent(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType) : base(id, organisationId, sourceId, sourceType)
		{
		    EventType = SystemEventType.ItemTagChanged;
            ListenerAgents = new List<Guid>();
		}

		public Guid ItemId { get; set; }

		public Guid? OldTagId { get; set; }

        public Guid? HistoryId { get; set; }

        public IList<Guid> ListenerAgents { get; set; }
	}
}
