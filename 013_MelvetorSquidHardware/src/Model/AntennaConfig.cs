/*
 * Per-antenna settings with defaults: a new Guid, port 1, enabled, 50 percent transmit power.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using System;

    public class AntennaConfig : Contract.Configs.IAntennaConfig
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; } = "Antenna";
        public int PortNo { get; set; } = 1;
        public bool IsEnabled { get; set; } = true;
        public double TxPowerPercent { get; set; } = 50;
        /// <summary>
        /// Defaults to -1000, the same value TagBufferSettings uses for MinRssi.
        /// </summary>
        public double RxPowerDbm { get; set; } = -1000;
    }
}
