namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// A source of debounced input changes.
    /// </summary>
    public interface ISensorSource
    {
        /// <summary>
        /// Raised when an input changes state.
        /// </summary>
        event EventHandler<SensorEventArgs> SensorStateChange;
    }
}
