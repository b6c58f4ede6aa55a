namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// One output line of a device.
    /// </summary>
    public interface IActuator
    {
        /// <summary>
        /// The actuator's id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The output port number.
        /// </summary>
        int Port { get; }

        /// <summary>
        /// The actuator's name.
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
        /// Switches the output active (true) or inactive (false).
        /// </summary>
        void SetState(bool active);

        /// <summary>
        /// Switches the output to the given status.
        /// </summary>
        void SetState(GpioStatus state);

        /// <summary>
        /// Raised each time the output is set.
        /// </summary>
        event EventHandler<ActuatorEventArgs> ActuatorEvent;
    }
}
