namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// A device the device service holds: it connects, starts, stops, takes settings and reports
    /// its state.
    /// </summary>
    public interface IDevice : IDisposable
    {
        /// <summary>
        /// Raised when the device's operational state changes.
        /// </summary>
        event EventHandler<DeviceStateChangeEventArgs> DeviceStateChange;

        /// <summary>
        /// The settings in force.
        /// </summary>
        IDeviceSettings Settings { get; }

        /// <summary>
        /// The kind of device.
        /// </summary>
        DeviceType DeviceType { get; }

        /// <summary>
        /// True while the device is operating.
        /// </summary>
        bool DeviceOperating { get; }

        /// <summary>
        /// True while the device is connected.
        /// </summary>
        bool DeviceConnected { get; }

        /// <summary>
        /// The last reported operational state.
        /// </summary>
        DeviceState DeviceOperationalStatus { get; }

        /// <summary>
        /// Reboots the device.
        /// </summary>
        void RebootDevice();

        /// <summary>
        /// True while the device is connected.
        /// </summary>
        bool IsConnected();

        /// <summary>
        /// True while the device is operating.
        /// </summary>
        bool IsOperating();

        /// <summary>
        /// Returns the settings in force.
        /// </summary>
        IDeviceSettings GetSettings();

        /// <summary>
        /// Returns the settings in force.
        /// </summary>
        Task<IDeviceSettings> GetSettingsAsync();

        /// <summary>
        /// Applies settings of the device's own settings type; others are ignored.
        /// </summary>
        void ApplySettings(IDeviceSettings settings);

        /// <summary>
        /// Applies settings of the device's own settings type; others are ignored.
        /// </summary>
        Task ApplySettingsAsync(IDeviceSettings settings);

        /// <summary>
        /// Connects the device, optionally retrying forever and starting it once connected.
        /// </summary>
        Task<bool> ConnectAsync(bool reconnectForeverOnFail = false, bool startOperatingOnConnect = false);

        /// <summary>
        /// Disconnects the device and ends any reconnection.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Starts operating; returns false when the device cannot start.
        /// </summary>
        bool Start();

        /// <summary>
        /// Stops operating.
        /// </summary>
        void Stop();
    }
}
