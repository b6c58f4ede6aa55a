/*
 * Defines status records for a device's actuators and sensors. Each carries a GpioStatus from the
 * hardware library, serialized through TolerantStringEnumConverter, along with that part's id and
 * name.
 */
using Torrimex.Client.Model.Conversion;
using Newtonsoft.Json;
using Melvetor.Squid.Hardware.Enum;
using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class PortalActuatorStatusDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public GpioStatus Status { get; set; }

        public Guid ActuatorId { get; set; }

        public string Name { get; set; }
    }

    public class PortalSensorStatusDto
    {
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public GpioStatus Status { get; set; }

        public Guid SensorId { get; set; }

        public string Name { get; set; }
    }
}
