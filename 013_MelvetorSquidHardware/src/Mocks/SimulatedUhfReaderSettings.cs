namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Hardware.Model;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Settings of the simulated reader: the reader settings plus its HTTP control server.
    /// </summary>
    public class SimulatedUhfReaderSettings : UhfReaderSettingBase
    {
        public override Guid Id { get; set; } = Guid.NewGuid();
        public override string DeviceName { get; set; } = "SimulatedUhfReader";
        public override bool UseIndividualAntennaPowerSettings { get; set; }
        public override bool UseRxFilter { get; set; }
        public override double TxScanPowerPercent { get; set; } = 50;
        public override double RxFilterPowerDbm { get; set; } = -1000;
        public override double TxSingulatePowerPercent { get; set; } = 50;
        public override double TxProgramPowerPercent { get; set; } = 50;
        public override bool UseSingulateRxFilter { get; set; }
        public override double SingulateRxFilterPowerDbm { get; set; } = -1000;
        public override List<AntennaConfig> AntennaSettings { get; set; } = new List<AntennaConfig>();
        public override List<ActuatorConfig> ActuatorSettings { get; set; } = new List<ActuatorConfig>();
        public override List<SensorConfig> SensorSettings { get; set; } = new List<SensorConfig>();

        /// <summary>
        /// Binds the control server to localhost only.
        /// </summary>
        public bool UseLocalHost { get; set; } = true;

        /// <summary>
        /// The control server (TagReads, SetGpi, SetGpo) runs while connected when this is on.
        /// </summary>
        public bool RunWebServer { get; set; } = true;

        /// <summary>
        /// The control server's port.
        /// </summary>
        public int ServerPort { get; set; } = 9900;
    }
}
