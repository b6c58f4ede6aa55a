namespace Melvetor.Squid.Hardware.Contract.Configs
{
    using Melvetor.Squid.Hardware.Enum;

    /// <summary>
    /// An output pin: its active level and the status it falls back to.
    /// </summary>
    public interface IActuatorConfig : IComponentConfig
    {
        /// <summary>
        /// True when the output is active high.
        /// </summary>
        bool ActiveState { get; set; }

        /// <summary>
        /// The status the output takes when the device fails.
        /// </summary>
        GpioStatus FailsafeState { get; set; }
    }
}
