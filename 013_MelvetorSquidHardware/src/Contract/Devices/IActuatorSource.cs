namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.EventArgs;

    /// <summary>
    /// A device whose outputs can be switched.
    /// </summary>
    public interface IActuatorSource
    {
        /// <summary>
        /// Writes the output the event names.
        /// </summary>
        void IoDevice_ChangeActuatorState(object sender, ActuatorEventArgs e);
    }
}
