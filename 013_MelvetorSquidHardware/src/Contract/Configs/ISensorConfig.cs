namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// An input pin: its active level and its debounce times in milliseconds.
    /// </summary>
    public interface ISensorConfig : IComponentConfig
    {
        /// <summary>
        /// True when the input is active high.
        /// </summary>
        bool ActiveState { get; set; }

        /// <summary>
        /// How long the input must hold active before the change counts.
        /// </summary>
        int InputActiveDebounceMs { get; set; }

        /// <summary>
        /// How long the input must hold inactive before the change counts.
        /// </summary>
        int InputInactiveDebounceMs { get; set; }
    }
}
