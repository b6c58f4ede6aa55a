using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Sensor of a portal device, as read back.
    /// </summary>
    public class ReadSensorDto : AddSensorDto
    {
        public Guid Id { get; set; }
    }
}
