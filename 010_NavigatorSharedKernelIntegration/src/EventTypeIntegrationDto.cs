/*
 * Event type record for integration messages, with audit fields from the base class.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class EventTypeIntegrationDto : EntityIntegrationDtoBase
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// StringEnumConverter writes and reads EventScope as its enum member name rather than a
        /// number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public EventTypeEntity EventScope { get; set; }
        public string? ExternalReference { get; set; }
    }
}
