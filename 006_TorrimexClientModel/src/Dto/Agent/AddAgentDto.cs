/*
 * Request body for registering an agent: name, hardware key, agent type, extended property values
 * and heartbeat settings. The template constructor sets the agent type and adds one extended
 * property entry per template property, carrying only the property id, so values are filled in
 * afterwards.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Dto.Templates;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Agent
{
    public class AddAgentDto
    {
        public string Name { get; set; }
        public string HardwareKey { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LicenseAgentType AgentType { get; set; }

        public IList<WriteEntityExtendedPropertyDto> AgentExtendedProperties { get; set; }

        public int HeartBeatDuration { get; set; } = 300;

        public int HeartBeatMissedThreshold { get; set; } = 2;

        //Required for serialization
        public AddAgentDto()
        {
            // Starts with an empty list so entries can be added without a null check.
            AgentExtendedProperties = new List<WriteEntityExtendedPropertyDto>();
        }

        public AddAgentDto(LicenseAgentType agentType, TemplateDetailDto template)
        {
            AgentType = agentType;
            AgentExtendedProperties = new List<WriteEntityExtendedPropertyDto>();

            // Both template and its TemplateExtendedPropertyList must be non-null, or this loop
            // throws.
            foreach (var p in template.TemplateExtendedPropertyList)
            {
                AgentExtendedProperties.Add(new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = p.ExtendedPropertyId
                });
            }
        }

    }
}
