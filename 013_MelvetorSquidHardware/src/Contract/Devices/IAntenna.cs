namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.EventArgs;
    using System;

    /// <summary>
    /// One antenna port of a UHF reader, raising the reads made on that port.
    /// </summary>
    public interface IAntenna
    {
        /// <summary>
        /// The antenna's id.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// The reader port the antenna is on.
        /// </summary>
        int PortNo { get; }

        /// <summary>
        /// True when something listens to this antenna's reads.
        /// </summary>
        bool HasListener { get; }

        /// <summary>
        /// Raised for each tag read on this antenna's port.
        /// </summary>
        event EventHandler<TagEventArgs> TagObserved;
    }
}
