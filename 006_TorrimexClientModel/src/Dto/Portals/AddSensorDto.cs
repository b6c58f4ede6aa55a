using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Request to add a sensor to a portal device.
    /// </summary>
    public class AddSensorDto
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public int PortNumber { get; set; }
        public bool IsEnabled { get; set; }
    }
}
