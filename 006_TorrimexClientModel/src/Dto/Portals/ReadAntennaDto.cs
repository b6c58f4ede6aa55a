using System;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// Antenna of a portal device, as read back.
    /// </summary>
    public class ReadAntennaDto : AddAntennaDto
    {
        public Guid Id { get; set; }
    }
}
