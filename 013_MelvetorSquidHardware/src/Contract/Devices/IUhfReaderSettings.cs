namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Model;
    using System.Collections.Generic;

    /// <summary>
    /// Settings of a UHF reader: transmit power, the RSSI filter and its antennas.
    /// </summary>
    public interface IUhfReaderSettings : IIoDeviceSettings
    {
        /// <summary>
        /// When true, each antenna's own power and RSSI threshold apply instead of the global ones.
        /// </summary>
        bool UseIndividualAntennaPowerSettings { get; set; }

        /// <summary>
        /// When true, reads below RxFilterPowerDbm are dropped.
        /// </summary>
        bool UseRxFilter { get; set; }

        /// <summary>
        /// Transmit power while scanning, in percent of the reader's range.
        /// </summary>
        double TxScanPowerPercent { get; set; }

        /// <summary>
        /// The global RSSI threshold in dBm.
        /// </summary>
        double RxFilterPowerDbm { get; set; }

        /// <summary>
        /// Transmit power when singulating one tag, in percent.
        /// </summary>
        double TxSingulatePowerPercent { get; set; }

        /// <summary>
        /// Transmit power when programming a tag, in percent.
        /// </summary>
        double TxProgramPowerPercent { get; set; }

        /// <summary>
        /// When true, SingulateRxFilterPowerDbm filters single-tag reads.
        /// </summary>
        bool UseSingulateRxFilter { get; set; }

        /// <summary>
        /// The RSSI threshold for single-tag reads, in dBm.
        /// </summary>
        double SingulateRxFilterPowerDbm { get; set; }

        /// <summary>
        /// One entry per antenna port.
        /// </summary>
        List<AntennaConfig> AntennaSettings { get; set; }
    }
}
