/*
 * Lists a portal rule by id, with its portal's id and name, the rule name, the rule type and an
 * integer of action flags like the one on ClusterDto.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalRuleSummaryDto
    {
        public Guid Id { get; set; }

        public Guid PortalId { get; set; }

        public string PortalName { get; set; }

        public string Name { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalRuleType RuleType { get; set; }

        public int RuleActions { get; set; }
    }
}
