namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Lite.Files;

    /// <summary>
    /// One scripted tag read, posted to the simulated reader's TagReads route or loaded from a
    /// CSV row.
    /// </summary>
    public class SimulatedTagRead
    {
        public string Epc { get; set; }
        public double Rssi { get; set; }
        public int AntennaNo { get; set; } = 1;
        public string Tid { get; set; }
        public string Pc { get; set; }
        public string Crc { get; set; }
        public string UserMemory { get; set; }

        /// <summary>
        /// The read's time in milliseconds from the start of the recording.
        /// </summary>
        public long TimestampMs { get; set; }

        public SimulatedTagRead()
        {
        }

        /// <summary>
        /// Reads the columns EPC (a 0x prefix is dropped), Timestamp (seconds), RSSI (default
        /// -48), Antenna (default 1), and the optional TID, PC, CRC and UserMemory.
        /// </summary>
        public SimulatedTagRead(DynamicDelimitedFileRow row)
        {
            Epc = SimulatedUhfReader.GetTagNo(row["EPC"]);
            TimestampMs = SimulatedUhfReader.GetTimeStamp(row["Timestamp"]);
            Rssi = SimulatedUhfReader.GetRssi(row["RSSI"]);
            AntennaNo = SimulatedUhfReader.GetAntennaNo(row["Antenna"]);
            Tid = row["TID"];
            Pc = row["PC"];
            Crc = row["CRC"];
            UserMemory = row["UserMemory"];
        }
    }
}
