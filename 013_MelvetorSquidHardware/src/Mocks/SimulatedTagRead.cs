namespace Melvetor.Squid.Hardware.Mocks
{
    using System;
    using System.Linq;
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
            // A column the file lacks reads as null, which the parsers turn into their defaults.
            string Column(string name) => row.GetHeaderColumns().Any(h => string.Equals(h, name, StringComparison.OrdinalIgnoreCase)) ? row[name] : null;

            Epc = SimulatedUhfReader.GetTagNo(Column("EPC"));
            TimestampMs = SimulatedUhfReader.GetTimeStamp(Column("Timestamp"));
            Rssi = SimulatedUhfReader.GetRssi(Column("RSSI"));
            AntennaNo = SimulatedUhfReader.GetAntennaNo(Column("Antenna"));
            Tid = Column("TID");
            Pc = Column("PC");
            Crc = Column("CRC");
            UserMemory = Column("UserMemory");
        }
    }
}
