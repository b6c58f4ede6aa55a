/*
 * Adds start and end offsets for a trigger window to the tag buffer defaults; both are zero by
 * default.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using System;

    public class TriggeredTagBufferSettings : TagBufferSettings, ITriggeredTagBufferSettings
    {
        public TimeSpan TriggerWindowStartOffset { get; set; } = TimeSpan.Zero;

        public TimeSpan TriggerWindowEndOffset { get; set; } = TimeSpan.Zero;
    }
}
