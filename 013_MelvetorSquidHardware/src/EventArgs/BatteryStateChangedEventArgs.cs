using Melvetor.Squid.Hardware.Enum;
using System;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class BatteryStateChangedEventArgs : System.EventArgs
    {
        public BatteryStateChangedEventArgs() { }
        /// <summary>
        /// Whether the battery is currently in a low battery state.
        /// </summary>
        public bool IsLow { get; set; }

        /// <summary>
        /// The current battery charge percentage.
        /// </summary>
        public int RemainingChargePercent { get; set; }

        /// <summary>
        /// The current charging status.
        /// </summary>
        public BatteryStatus Status { get; set; }

        /// <summary>
        /// The current power source.
        /// </summary>
        public PowerSource PowerSource { get; set; }
    }
}
