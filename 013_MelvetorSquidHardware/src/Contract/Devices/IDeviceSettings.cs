namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using System;

    /// <summary>
    /// Settings every device carries: its id and name.
    /// </summary>
    public interface IDeviceSettings
    {
        /// <summary>
        /// The device's id, which the device service keys devices by.
        /// </summary>
        Guid Id { get; set; }

        /// <summary>
        /// The device's display name.
        /// </summary>
        string DeviceName { get; set; }

        /// <summary>
        /// Returns a copy of these settings.
        /// </summary>
        IDeviceSettings Clone();
    }
}
