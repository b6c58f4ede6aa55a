/*
 * Agent record for integration messages, with audit fields inherited from the base class.
 */
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class AgentIntegrationDto: EntityIntegrationDtoBase
    {
        public Guid Id { get; set; }
        public string HardwareKey { get; set; }
        /// <summary>
        /// StringEnumConverter writes and reads AgentType as its enum member name, not a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public LicenseAgentType AgentType { get; set; }
        public string Name { get; set; }
    }
}
