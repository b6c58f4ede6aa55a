namespace Melvetor.Squid.Hardware.Contract.Model
{
    using System;

    /// <summary>
    /// An RFID tag read: its number, signal strength, read count and last read time.
    /// </summary>
    public interface IRfidTag
    {
        /// <summary>
        /// The tag's EPC.
        /// </summary>
        string TagNumber { get; }

        /// <summary>
        /// The signal strength of the read.
        /// </summary>
        double Rssi { get; }

        /// <summary>
        /// The number of times the tag was read.
        /// </summary>
        int ReadCount { get; }

        /// <summary>
        /// The time of the last read.
        /// </summary>
        DateTimeOffset LastReadTime { get; }

        /// <summary>
        /// Returns a copy of this tag.
        /// </summary>
        IRfidTag Clone();
    }
}
