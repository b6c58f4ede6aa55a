/*
 * Integration message envelope in two layers. The abstract non-generic class holds routing
 * metadata: message id, organisation, listener agents, notification type and source. The generic
 * subclass adds the payload, held either inline in PayloadCollection or as JSON text in a
 * MassTransit MessageData reference. A sender builds it from a domain event and then calls
 * AddPayloadCollection or AddLargePayload. A receiver calls GetPayload, which uses the large
 * payload whenever it has a value and the inline list otherwise.
 */
using MassTransit;
using Navigator.SharedKernel.Enums;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using Navigator.SharedKernel.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class IntegrationDto<T> : IntegrationDto
    {
        /// <summary>
        /// Holds the payload list as JSON text in a MassTransit message data reference; GetPayload
        /// deserializes it into IntegrationPayload items.
        /// </summary>
        public MessageData<string>? LargePayload { get; private set; }

        /// <summary>
        /// JsonIgnore keeps this computed flag out of serialized messages; it is true only when a
        /// reference is set and reports a value.
        /// </summary>
        [JsonIgnore] public bool HasLargePayload => LargePayload != null && LargePayload.HasValue;

        /// <summary>
        /// Starts empty, so GetPayload returns an empty list rather than null when no payload was
        /// added.
        /// </summary>
        public IList<IntegrationPayload<T>> PayloadCollection { get; private set; } =
            new List<IntegrationPayload<T>>();


        /// <summary>
        /// Copies id, organisation, listener agents and source from the domain event; the payload
        /// is attached afterwards through the Add methods.
        /// </summary>
        public IntegrationDto(IIntegrationDomainEvent domainEvent, FileIntegrationPreferenceType fileIntegrationType)
        {
            MessageId = domainEvent.Id;
            OrganisationId = domainEvent.OrganisationId;
            ListenerAgents = domainEvent.ListenerAgents;
            NotificationType = fileIntegrationType;
            SourceId = domainEvent.SourceId;
            SourceType = domainEvent.SourceType;
        }


        /// <summary>
        /// Replaces the list reference; it does not append to the current list.
        /// </summary>
        public void AddPayloadCollection(IList<IntegrationPayload<T>> payloadCollection)
        {
            PayloadCollection = payloadCollection;
        }


        public void AddLargePayload(MessageData<string> largePayload)
        {
            LargePayload = largePayload;
        }


        public IntegrationDto()
        {
        }


        /// <summary>
        /// Returns the payload type name, e.g. "ItemIntegrationDto" for
        /// IntegrationDto&lt;ItemIntegrationDto&gt;.
        /// </summary>
        public override string ToString()
        {
            return typeof(T).Name;
        }


        /// <summary>
        /// Any exception, from loading the message data or from parsing its JSON, turns into null.
        /// Callers must therefore tell null (failure) apart from an empty list (no items). JSON
        /// text of null also deserializes to null.
        /// </summary>
        public async Task<IList<IntegrationPayload<T>>?> GetPayload()
        {
            try
            {
                var list = HasLargePayload
                    ? JsonConvert.DeserializeObject<List<IntegrationPayload<T>>>(await LargePayload.Value)
                    : PayloadCollection;

                return list;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public abstract class IntegrationDto
    {
        public Guid MessageId { get; set; }
        public Guid OrganisationId { get; set; }
        public IList<Guid>? ListenerAgents { get; set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public FileIntegrationPreferenceType NotificationType { get; set; }

        public Guid? SourceId { get; set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public SourceType SourceType { get; set; }


        public IntegrationDto()
        {
        }


        /// <summary>
        /// Sets only MessageId; every other routing field keeps its default.
        /// </summary>
        public IntegrationDto(Guid messageId)
        {
            MessageId = messageId;
        }
    }
}
