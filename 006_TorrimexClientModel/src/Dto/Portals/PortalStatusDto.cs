/*
 * Reports a portal's current operation status, timestamp and last heartbeat time, with one status
 * entry for each device.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalStatusDto
    {
        public Guid PortalId { get; set; }

        public string Name { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTime LastHeartbeatTime { get; set; }

        /// <summary>
        /// Both heartbeat settings are marked JsonIgnore, so JSON neither writes nor reads them and
        /// they can only be set in code.
        /// </summary>
        [JsonIgnore]
        public int? HeartBeatDuration { get; set; }

        [JsonIgnore]
        public int? HeartBeatMissedThreshold { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalOperationStatus Status { get; set; }

        public IList<PortalDeviceStatusDto> DeviceStatuses { get; set; }

        public PortalStatusDto()
        {
            DeviceStatuses = new List<PortalDeviceStatusDto>();
        }
    }
}
