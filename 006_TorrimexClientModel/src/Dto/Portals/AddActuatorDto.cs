using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Request to add an actuator to a portal device.
    /// </summary>
    public class AddActuatorDto
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public int PortNumber { get; set; }
        public bool IsEnabled { get; set; }
    }
}
