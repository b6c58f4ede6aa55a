namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// One input line of a device.
    /// </summary>
    public interface ISensor
    {
        /// <summary>
        /// The sensor's id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The input port number.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// The sensor's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The level that counts as active.
        /// </summary>
        GpioState ActiveState { get; }

        /// <summary>
        /// The current level.
        /// </summary>
        GpioState CurrentState { get; }

        /// <summary>
        /// Active when the current level is the active level.
        /// </summary>
        GpioStatus CurrentStatus { get; }

        /// <summary>
        /// True when the current level is the active level.
        /// </summary>
        bool IsActive { get; }

        /// <summary>
        /// Raised when this sensor's input changes.
        /// </summary>
        event EventHandler<SensorEventArgs> SensorEvent;
    }
}
