/*
 * Describes one system event of a given EventType that applies to one or more entities. Each entry
 * holds an entity Id and optional extra data. The constructors differ in whether the event Id is
 * generated or supplied, whether a background task Id reaches the base, and whether they take one
 * entity or several. The JsonConstructor overload accepts the Id, so a deserialised event keeps
 * its Id, and EventData is filled through its public setter.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Navigator.SharedKernel.Events.NotificationEvents
{
    public class InternalSystemEventNotification : SystemEventBase
    {
        /// <summary>
        /// EventData starts as an empty list, so the single-entity constructors can add to it
        /// directly; the IEnumerable overload replaces the list instead.
        /// </summary>
        public IList<InternalSystemEventData> EventData { get; set; } = new List<InternalSystemEventData>();

        public InternalSystemEventNotification(Guid organisationId, Guid? sourceId, SourceType sourceType) : base(Guid.NewGuid(), organisationId, sourceId, sourceType)
        {
    
        }

        /// <summary>
        /// This is the only overload that passes backgroundTaskId to the base.
        /// </summary>
        public InternalSystemEventNotification(Guid organisationId, Guid? sourceId, SourceType sourceType, SystemEventType eventType, Guid entityId, Guid? backgroundTaskId, object extra = null)
            : base(Guid.NewGuid(), organisationId, sourceId, sourceType, backgroundTaskId)
        {
            EventType = eventType;
            EventData.Add(new InternalSystemEventData { EntityId = entityId, Extra = extra });
        }

        public InternalSystemEventNotification(Guid organisationId, Guid? sourceId, SourceType sourceType, SystemEventType eventType, Guid entityId, object extra = null)
            : base(Guid.NewGuid(), organisationId, sourceId, sourceType)
        {
            EventType = eventType;
            EventData.Add(new InternalSystemEventData { EntityId = entityId, Extra = extra });
        }

        /// <summary>
        /// A List&lt;Guid&gt; argument binds here rather than to the IEnumerable overload, because
        /// List is the more specific type.
        /// </summary>
        public InternalSystemEventNotification(Guid organisationId, Guid? sourceId, SourceType sourceType, SystemEventType eventType, List<Guid> entityIds)
            : base(Guid.NewGuid(), organisationId, sourceId, sourceType)
        {
            EventType = eventType;
            // A null list throws here, and an empty list leaves EventData empty.
            entityIds.ForEach(x => EventData.Add(new InternalSystemEventData { EntityId = x }));
        }

        public InternalSystemEventNotification(Guid organisationId, Guid? sourceId, SourceType sourceType, SystemEventType eventType, IEnumerable<Guid> entityIds)
            : base(Guid.NewGuid(), organisationId, sourceId, sourceType)
        {
            EventType = eventType;
            // ToList enumerates the sequence once, so a lazy query passed in runs once.
            EventData = entityIds.Select(x => new InternalSystemEventData { EntityId = x }).ToList();
        }

        [JsonConstructor]
        public InternalSystemEventNotification(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType) : base(id, organisationId, sourceId, sourceType)
        {
        }

        public InternalSystemEventNotification(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType, SystemEventType eventType, Guid entityId, object extra = null)
            : base(id, organisationId, sourceId, sourceType)
        {
            EventType = eventType;
            EventData.Add(new InternalSystemEventData { EntityId = entityId, Extra = extra });
        }

        public override string ToString()
        {
            // Example: two entries, id1 with Extra "x" and id2 without, render as
            // InternalSystemEventNotification(org,Type){ id1, x|id2 }. With no entries, the braces
            // are left out.
            return (EventData != null && EventData.Any())
                ? $"InternalSystemEventNotification({OrganisationId},{EventType.ToString()}){{ {string.Join("|",EventData?.Select(x => x.Extra != null ? $"{x.EntityId}, {x.Extra}" : $"{x.EntityId}"))} }}"
                : $"InternalSystemEventNotification({OrganisationId},{EventType.ToString()})";
        }
    }

    public class InternalSystemEventData
    {
        public Guid EntityId { get; set; }
        public object Extra { get; set; }

        /// <summary>
        /// Only the Id is shown here, unlike the notification's ToString, which also shows Extra.
        /// </summary>
        public override string ToString()
        {
            return EntityId.ToString();
        }
    }
}
