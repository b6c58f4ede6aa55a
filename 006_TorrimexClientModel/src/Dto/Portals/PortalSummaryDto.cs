/*
 * Identifies a portal by id, name and hardware key. PortalDetailedDetailDto builds on it.
 */
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalSummaryDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string HardwareKey { get; set; }
    }
}
