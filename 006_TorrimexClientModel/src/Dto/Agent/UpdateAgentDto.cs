/*
 * Holds the values sent to update an agent. It can be built empty or from an agent's detail
 * record. The copy constructor calls CopyProperties on the detail, then sets the extended-property
 * list from the detail's AgentProperties in write form.
 */
using Melvetor.Squid.Lite.Extensions;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Torrimex.Client.Model.Dto.Agent
{
    public class UpdateAgentDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// This field is deprecated. Please do not attempt to update it.
        /// </summary>
        public string HardwareKey { get; set; }

        public int HeartBeatDuration { get; set; }
        public int HeartBeatMissedThreshold { get; set; }
        public IList<WriteEntityExtendedPropertyDto> AgentExtendedPropertyList { get; set; }

        /// <summary>
        /// Starts with an empty list, so callers can add properties without a null check.
        /// </summary>
        public UpdateAgentDto()
        {
            AgentExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }

        public UpdateAgentDto(AgentDetailDto detail)
        {
            this.CopyProperties(detail);

            // Assigned after CopyProperties, so this list replaces anything that call set. Each
            // entry keeps only the id and the value. If AgentProperties is null, Select throws.
            AgentExtendedPropertyList = detail.AgentProperties.Select(p =>
                new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = p.ExtendedPropertyId,
                    Value = p.Value,
                }
            ).ToList();
        }
    }
}
