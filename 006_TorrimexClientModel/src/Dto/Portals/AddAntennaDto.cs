using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Request to add an antenna to a portal device.
    /// </summary>
    public class AddAntennaDto
    {
        public Guid DeviceId { get; set; }
        public string Name { get; set; }
        public int PortNumber { get; set; }
        public bool IsEnabled { get; set; }
        public double? TransmitPower { get; set; }
        public double? ReceiveSensitivity { get; set; }
    }
}
