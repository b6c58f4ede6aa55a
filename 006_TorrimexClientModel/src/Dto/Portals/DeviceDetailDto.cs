/*
 * Extends the device summary with the device's extended properties, sensors, actuators and
 * antennas, each created as an empty list.
 */
using System;
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    public class DeviceDetailDto : DeviceSummaryDto
    {
        public IList<ReadSysExtendedPropertyDto> DeviceProperties { get; set; }

        public IList<ReadSensorDto> Sensors { get; set; }

        public IList<ReadActuatorDto> Actuators { get; set; }
        
        public IList<ReadAntennaDto> Antennas { get; set; }

        public DeviceDetailDto()
        {
            DeviceProperties = new List<ReadSysExtendedPropertyDto>();
            Sensors = new List<ReadSensorDto>();
            Actuators = new List<ReadActuatorDto>();
            Antennas = new List<ReadAntennaDto>();
        }

        /// <summary>
        /// Chaining to the parameterless constructor creates the lists before Id is set.
        /// </summary>
        public DeviceDetailDto(Guid id) : this()
        {
            Id = id;
        }
    }
}
