/*
 * Adds a rule's extended properties and components to its summary. With no constructor, both lists
 * stay null until they are set.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalRuleDetailDto : PortalRuleSummaryDto
    {
        public IList<ReadSysExtendedPropertyDto> PortalRuleProperties { get; set; }

        public IList<ReadPortalRuleComponentDto> PortalRuleComponents { get; set; }
    }
}
