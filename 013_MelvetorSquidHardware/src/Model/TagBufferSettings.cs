/*
 * Default tuning values for a tag buffer; each property can be set on its own.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using System;
    using System.Threading;

    public class TagBufferSettings : ITagBufferSettings
    {
        /// <summary>
        /// Each instance gets a unique random name unless one is assigned.
        /// </summary>
        public string BufferName { get; set; } = Guid.NewGuid().ToString();
        /// <summary>
        /// Timeout.InfiniteTimeSpan equals -1 millisecond, not a large positive span.
        /// </summary>
        public TimeSpan BufferOverstayPeriod { get; set; } = Timeout.InfiniteTimeSpan;
        /// <summary>
        /// Spans are built as days, hours, minutes, seconds, milliseconds, so this is 500 ms and
        /// the three below are 1000 ms.
        /// </summary>
        public TimeSpan BufferCheckPeriod { get; set; } = new TimeSpan(0, 0, 0, 0, 500);
        public TimeSpan StaleBufferTagPeriod { get; set; } = new TimeSpan(0, 0, 0, 0, 1000);
        public TimeSpan EnterBufferPeriod { get; set; } = new TimeSpan(0, 0, 0, 0, 1000);
        public TimeSpan StaleStagingTagPeriod { get; set; } = new TimeSpan(0, 0, 0, 0, 1000);
        public double MinRssi { get; set; } = -1000;
        public int BufferSize { get; set; } = -1;
        /// <summary>
        /// By default a BufferTag is keyed by its TagNumber alone.
        /// </summary>
        public Func<BufferTag, string> KeyProvider { get; set; } = (t) => t.TagNumber;
        public bool LogAllTagReads { get; set; }
    }
}
