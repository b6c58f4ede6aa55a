/*
 * Describes one component that can be picked for a portal rule: its type, serialized through
 * TolerantStringEnumConverter, plus its id and display name.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class AvailablePortalComponentDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleComponentType ComponentType { get; set; }

        public Guid ComponentId { get; set; }

        public string ComponentName { get; set; }
    }
}
