/*
 * Carries the changes to an existing rule, chosen by Id: its name, action flags, properties and
 * components. Unlike AddPortalRuleDto it has no portal, template or rule type, and both of its
 * lists start empty.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class UpdatePortalRuleDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int RuleActions { get; set; }

        public IList<WriteEntityExtendedPropertyDto> PortalRuleProperties { get; set; }

        public IList<WritePortalRuleComponentDto> ComponentList { get; set; }

        public UpdatePortalRuleDto()
        {
            PortalRuleProperties = new List<WriteEntityExtendedPropertyDto>();
            ComponentList = new List<WritePortalRuleComponentDto>();
        }
    }
}
