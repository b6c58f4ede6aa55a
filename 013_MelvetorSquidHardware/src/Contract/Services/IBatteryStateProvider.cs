namespace Melvetor.Squid.Hardware.Contract.Services
{
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// Handles a change of battery charge, status or power source.
    /// </summary>
    public delegate void BatteryStateChangedEventHandler(object sender, BatteryStateChangedEventArgs e);

    /// <summary>
    /// Reports the device's battery charge, status and power source.
    /// </summary>
    public interface IBatteryStateProvider : IDisposable
    {
        /// <summary>
        /// The charge left, in percent.
        /// </summary>
        int RemainingChargePercent { get; }

        /// <summary>
        /// Charging, discharging, full and so on.
        /// </summary>
        BatteryStatus Status { get; }

        /// <summary>
        /// Where power comes from.
        /// </summary>
        PowerSource PowerSource { get; }

        /// <summary>
        /// Raised when charge, status or power source changes.
        /// </summary>
        event BatteryStateChangedEventHandler BatteryChanged;
    }
}
