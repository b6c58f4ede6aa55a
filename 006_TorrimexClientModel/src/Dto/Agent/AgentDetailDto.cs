/*
 * Agent summary extended with the agent's extended property values, kept as a list that starts
 * empty.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Agent
{
    public class AgentDetailDto : AgentSummaryDto
    {
        public IList<ReadSysExtendedPropertyDto> AgentProperties { get; set; }
        public AgentDetailDto()
        {
            AgentProperties = new List<ReadSysExtendedPropertyDto>();
        }
    }
}
