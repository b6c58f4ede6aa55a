using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Actuator of a portal device, as read back.
    /// </summary>
    public class ReadActuatorDto : AddActuatorDto
    {
        public Guid Id { get; set; }
    }
}
