namespace Melvetor.Squid.Hardware.Contract.Configs
{
    using Melvetor.Squid.Hardware.Model;
    using System;

    /// <summary>
    /// Timings and limits of a tag buffer: when tags enter it from staging, go stale and overstay.
    /// </summary>
    public interface ITagBufferSettings
    {
        /// <summary>
        /// The name the buffer logs under.
        /// </summary>
        string BufferName { get; set; }

        /// <summary>
        /// A buffered tag read for longer than this is left in the field.
        /// </summary>
        TimeSpan BufferOverstayPeriod { get; set; }

        /// <summary>
        /// How often the buffer is checked.
        /// </summary>
        TimeSpan BufferCheckPeriod { get; set; }

        /// <summary>
        /// A buffered tag unread for longer than this is removed.
        /// </summary>
        TimeSpan StaleBufferTagPeriod { get; set; }

        /// <summary>
        /// A staged tag read over at least this span enters the buffer.
        /// </summary>
        TimeSpan EnterBufferPeriod { get; set; }

        /// <summary>
        /// A staged tag unread for longer than this is removed.
        /// </summary>
        TimeSpan StaleStagingTagPeriod { get; set; }

        /// <summary>
        /// Reads weaker than this are ignored.
        /// </summary>
        double MinRssi { get; set; }

        /// <summary>
        /// The most tags the buffer holds; negative for no limit.
        /// </summary>
        int BufferSize { get; set; }

        /// <summary>
        /// Gives the key a tag is buffered under.
        /// </summary>
        Func<BufferTag, string> KeyProvider { get; set; }

        /// <summary>
        /// Log every read, not only entries and removals.
        /// </summary>
        bool LogAllTagReads { get; set; }
    }
}
