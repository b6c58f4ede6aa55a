/*
 * Base types for the events. DomainEventBase stamps the UTC time and stores the id, organisation
 * and source, and SystemEventBase adds a system event type and an optional background task id.
 */
using System;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Events
{
    public abstract class DomainEventBase : IDomainEvent
    {
        /// <summary>
        /// [JsonProperty] lets Newtonsoft write through the private setter, so a deserialized event
        /// keeps its serialized time instead of the time stamped by the constructor.
        /// </summary>
        [JsonProperty]
        public DateTime DateTimeEventOccured { get; private set; }
        
        public Guid OrganisationId { get; private set; }

        [JsonProperty]
        public Guid Id { get; set; }
        [JsonProperty]
        public Guid? SourceId { get; private set; }

        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public SourceType SourceType { get; private set; }

        public DomainEventBase(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType)
        {
            // The time is taken when the object is constructed, not when the event is published or
            // handled.
            DateTimeEventOccured = DateTime.UtcNow;
            Id = id;
            OrganisationId = organisationId;
            SourceId = sourceId;
            SourceType = sourceType;
        }
    }

    public abstract class SystemEventBase : DomainEventBase
    {
        public SystemEventBase(Guid id, Guid organisationId, Guid? sourceId, SourceType sourceType, Guid? backgroundTaskId = null)
            : base(id, organisationId, sourceId, sourceType)
        {
            BackgroundTaskId = backgroundTaskId;
        }

        /// <summary>
        /// The constructor does not set EventType, so it holds the enum's default value until a
        /// caller assigns it.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public SystemEventType EventType { get; set; }

        [JsonProperty]
        public Guid? BackgroundTaskId { get; set; }
    }
}
