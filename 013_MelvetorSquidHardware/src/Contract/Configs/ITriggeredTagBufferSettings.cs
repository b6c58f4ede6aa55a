namespace Melvetor.Squid.Hardware.Contract.Configs
{
    using System;

    /// <summary>
    /// Tag buffer settings with the offsets that shift the trigger window's start and end.
    /// </summary>
    public interface ITriggeredTagBufferSettings : ITagBufferSettings
    {
        /// <summary>
        /// Shifts the window's opening from the trigger start (negative: earlier).
        /// </summary>
        TimeSpan TriggerWindowStartOffset { get; set; }

        /// <summary>
        /// Shifts the window's closing from the trigger end (negative: earlier).
        /// </summary>
        TimeSpan TriggerWindowEndOffset { get; set; }
    }
}
