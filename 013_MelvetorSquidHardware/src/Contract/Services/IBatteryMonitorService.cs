namespace Melvetor.Squid.Hardware.Contract.Services
{
    using Melvetor.Squid.Hardware.Enum;
    using System;

    /// <summary>
    /// Watches the battery and says whether the RFID reader may run.
    /// </summary>
    public interface IBatteryMonitorService
    {
        /// <summary>
        /// The charge band and power source combined.
        /// </summary>
        BatteryLevelState BatteryLevelState { get; }

        /// <summary>
        /// At or below this percent, on battery, RFID stops.
        /// </summary>
        int StopRfidOnBatteryLevel { get; }

        /// <summary>
        /// At or below this percent, RFID stops even on power.
        /// </summary>
        int StopRfidOnPowerLevel { get; }

        /// <summary>
        /// Where power comes from.
        /// </summary>
        PowerSource PowerSource { get; }

        /// <summary>
        /// Charging, discharging, full and so on.
        /// </summary>
        BatteryStatus BatteryStatus { get; }

        /// <summary>
        /// The charge left, in percent.
        /// </summary>
        int RemainingBatteryPercent { get; }

        /// <summary>
        /// False while the battery is too low for RFID.
        /// </summary>
        bool CanUseRfidReader { get; }

        /// <summary>
        /// Raised on each battery change.
        /// </summary>
        event BatteryStateChangedEventHandler BatteryChanged;

        /// <summary>
        /// Raised when the battery drops into a band where devices must stop.
        /// </summary>
        event EventHandler StopDeviceOperatingEvent;
    }
}
