/*
 * Sets one rule component to its type and the Guid of the chosen value. Unlike the read form, the
 * value can't be null.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class WritePortalRuleComponentDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleComponentType Component { get; set; }

        public Guid Value { get; set; }
    }
}
