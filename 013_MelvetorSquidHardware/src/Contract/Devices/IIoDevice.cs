namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A device with sensors (inputs) and actuators (outputs).
    /// </summary>
    public interface IIoDevice : IDevice, ISensorSource, IActuatorSource
    {
        /// <summary>
        /// The inputs built from the settings.
        /// </summary>
        IList<ISensor> Sensors { get; }

        /// <summary>
        /// The outputs built from the settings.
        /// </summary>
        IList<IActuator> Actuators { get; }

        /// <summary>
        /// Raised when an output changes state.
        /// </summary>
        event EventHandler<ActuatorEventArgs> ActuatorStateChange;
    }
}
