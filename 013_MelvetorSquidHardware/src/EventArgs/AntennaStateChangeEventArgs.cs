/*
 * Reports a new AntennaState for one antenna, identified both by Guid and by port number.
 */
using Melvetor.Squid.Hardware.Enum;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class AntennaStateChangeEventArgs : System.EventArgs
    {
        public System.Guid AntennaId { get; set; }
        public int PortNo { get; set; }
        public AntennaState Status { get; set; }

    }
}
