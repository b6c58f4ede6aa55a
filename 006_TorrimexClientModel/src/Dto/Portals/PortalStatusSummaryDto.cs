/*
 * Summarizes a portal's status by id and name. TimeStamp is a plain DateTime, while
 * LastHeartbeatTime is a DateTimeOffset that also keeps its UTC offset.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalStatusSummaryDto
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public DateTime TimeStamp { get; set; }

        public DateTimeOffset LastHeartbeatTime { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalOperationStatus Status { get; set; }
    }
}
