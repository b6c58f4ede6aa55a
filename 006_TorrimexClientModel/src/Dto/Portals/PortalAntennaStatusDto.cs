/*
 * Reports the operation status of one antenna by id and name. PortalDeviceStatusDto holds a list
 * of these.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalAntennaStatusDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalAntennaOperationStatus Status { get; set; }

        public Guid AntennaId { get; set; }

        public string Name { get; set; }
    }
}
