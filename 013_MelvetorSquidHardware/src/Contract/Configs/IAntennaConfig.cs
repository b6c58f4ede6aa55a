namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// An antenna port: whether it is on, its transmit power and its RSSI threshold.
    /// </summary>
    public interface IAntennaConfig : IComponentConfig
    {
        /// <summary>
        /// True when the antenna is in use.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Transmit power in percent of the reader's range.
        /// </summary>
        double TxPowerPercent { get; set; }

        /// <summary>
        /// Reads on this antenna weaker than this are dropped, in dBm.
        /// </summary>
        double RxPowerDbm { get; set; }
    }
}
