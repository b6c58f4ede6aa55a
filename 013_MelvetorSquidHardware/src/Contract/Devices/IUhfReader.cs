namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Contract.Model;
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using Melvetor.Squid.Hardware.Model;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// A UHF RFID reader: its antennas and tag reads, tag memory access, filters, sessions and
    /// power range.
    /// </summary>
    public interface IUhfReader : IIoDevice
    {
        /// <summary>
        /// The antennas built from the settings.
        /// </summary>
        IList<IAntenna> Antennas { get; }

        /// <summary>
        /// When false, the reader stops once nothing listens to its reads.
        /// </summary>
        bool OperateWithoutListeners { get; set; }

        /// <summary>
        /// True when something outside the reader listens to its reads.
        /// </summary>
        bool HasListener { get; }

        /// <summary>
        /// Raised for each tag read that passes the reader's filters.
        /// </summary>
        event EventHandler<TagEventArgs> TagObserved;

        /// <summary>
        /// Raised when an antenna's state changes.
        /// </summary>
        event EventHandler<AntennaStateChangeEventArgs> AntennaStateChange;

        /// <summary>
        /// Starts collecting the unique tags read, seeded with tags already seen.
        /// </summary>
        void StartSession(IEnumerable<IRfidTag> seed = null, bool isNoisy = true);

        /// <summary>
        /// Stops collecting session tags.
        /// </summary>
        void EndSession();

        /// <summary>
        /// The unique tags collected in the session.
        /// </summary>
        IList<UhfTag> SessionTags();

        /// <summary>
        /// Passes on only tags not seen before (the seed counts as seen).
        /// </summary>
        void UniqueEventsOnly(IEnumerable<string> seed = null);

        /// <summary>
        /// Passes on only the listed tags.
        /// </summary>
        void ExpectedTagsOnly(IEnumerable<string> tagList);

        /// <summary>
        /// Reads words of a tag's memory bank as a hex string.
        /// </summary>
        Task<string> ReadTagMemoryAsync(UhfRfidMemoryBank memBank, ushort wordPointer, ushort wordCount,
            string targetEpc, string accessPassword = null, int operationTimeoutMs = 5000);

        /// <summary>
        /// Writes a new EPC to the selected tag.
        /// </summary>
        Task<bool> TryWriteToTagEpc(UhfTag data, UhfTag selectTag);

        /// <summary>
        /// Writes a hex string into a tag's memory bank.
        /// </summary>
        Task<UhfTagOpResult> ProgramTagMemoryAsync(UhfRfidMemoryBank memBank, ushort wordPointer, string hexString,
            string targetEpc, string accessPassword = null, int operationTimeoutMs = 5000);

        /// <summary>
        /// Locks or unlocks parts of a tag's memory.
        /// </summary>
        Task<UhfTagOpResult> ConfigureTagLockAsync(List<TagLockConfig> lockConfigs, string accessPassword,
            string newAccessPassword = null, string targetEpc = null, string killPassword = null,
            int operationTimeoutMs = 5000);

        /// <summary>
        /// Reads the one tag closest to the reader.
        /// </summary>
        Task<UhfTag> ReadSingleCloseProximity(int operationTimeoutMs = 5000);

        /// <summary>
        /// The reader's highest transmit power in dBm.
        /// </summary>
        double MaxPowerDbm { get; }

        /// <summary>
        /// The reader's lowest transmit power in dBm.
        /// </summary>
        double MinPowerDbm { get; }

        /// <summary>
        /// The number of antenna ports.
        /// </summary>
        int AvailableAntennas { get; }

        /// <summary>
        /// Removes every tag filter.
        /// </summary>
        bool ClearFilters();

        /// <summary>
        /// Sets one tag filter on a memory bank.
        /// </summary>
        bool SetFilter(UhfRfidMemoryBank memBank, int bitOffset, int bitLength, string data);

        /// <summary>
        /// Sets several tag filters.
        /// </summary>
        bool SetFilters(IEnumerable<UhfFilter> filters);

        /// <summary>
        /// True when the reader is connected and built.
        /// </summary>
        bool IsInitialised();
    }
}
