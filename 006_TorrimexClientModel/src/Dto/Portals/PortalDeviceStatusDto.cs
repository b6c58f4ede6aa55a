/*
 * Reports a device's operation status by id and name, together with the statuses of its antennas,
 * actuators and sensors. PortalStatusDto and PortalStatusHistoryDetailDto each hold a list of
 * these.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalDeviceStatusDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public PortalDeviceOperationStatus Status { get; set; }

        public Guid DeviceId { get; set; }

        public string Name { get; set; }

        public IList<PortalAntennaStatusDto> AntennaStatuses { get; set; }

        public IList<PortalActuatorStatusDto> ActuatorStatuses { get; set; }

        public IList<PortalSensorStatusDto> SensorStatuses { get; set; }

        /// <summary>
        /// All three lists start empty, so a device without parts serializes with empty arrays
        /// rather than nulls.
        /// </summary>
        public PortalDeviceStatusDto()
        {
            AntennaStatuses = new List<PortalAntennaStatusDto>();
            SensorStatuses = new List<PortalSensorStatusDto>();
            ActuatorStatuses = new List<PortalActuatorStatusDto>();
        }
    }
}
