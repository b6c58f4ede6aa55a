/*
 * Records one entry of a portal's status history. The summary type holds the entry id, portal id,
 * name, offset timestamp and status. The detail type adds per-device statuses, which start as an
 * empty list.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalStatusHistoryDetailDto : PortalStatusHistorySummaryDto
    {
        public IList<PortalDeviceStatusDto> DeviceStatuses { get; set; }

        public PortalStatusHistoryDetailDto()
        {
            DeviceStatuses = new List<PortalDeviceStatusDto>();
        }
    }

    public class PortalStatusHistorySummaryDto
    {
        public Guid Id { get; set; }

        public Guid PortalId { get; set; }

        public string Name { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalOperationStatus Status { get; set; }
    }
}
