/*
 * Carries what is needed to create a portal rule: the portal and template ids, a name, a rule type
 * serialized through TolerantStringEnumConverter, an integer of action flags, and lists of
 * extended properties and components.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class AddPortalRuleDto
    {
        public Guid PortalId { get; set; }

        public Guid TemplateId { get; set; }

        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleType RuleType { get; set; }

        public int RuleActions { get; set; }

        public IList<WriteEntityExtendedPropertyDto> PortalRuleProperties { get; set; }

        public IList<WritePortalRuleComponentDto> ComponentList { get; set; }

        /// <summary>
        /// Both lists start empty, so callers can add to them without a null check.
        /// </summary>
        public AddPortalRuleDto()
        {
            PortalRuleProperties = new List<WriteEntityExtendedPropertyDto>();
            ComponentList = new List<WritePortalRuleComponentDto>();
        }
    }
}
