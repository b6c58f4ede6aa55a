/*
 * Reads back one rule component: its type, an optional value id and the value's display name. The
 * write form takes a plain Guid instead.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class ReadPortalRuleComponentDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleComponentType Component { get; set; }

        public Guid? ValueId { get; set; }

        public string ValueName { get; set; }
    }
}
