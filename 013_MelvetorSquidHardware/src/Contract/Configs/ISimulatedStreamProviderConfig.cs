namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// A simulated stream: the message it repeats and how often.
    /// </summary>
    public interface ISimulatedStreamProviderConfig : IStreamProviderConfigBase
    {
        /// <summary>
        /// The message raised on each tick.
        /// </summary>
        string Message { get; set; }

        /// <summary>
        /// The time between messages, in milliseconds.
        /// </summary>
        int MessageIntervalMs { get; set; }
    }
}
