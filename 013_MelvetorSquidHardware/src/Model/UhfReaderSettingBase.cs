/*
 * Abstract base for UHF reader settings: every setting, including the antenna, actuator and sensor
 * lists, is left for subclasses to implement, and only cloning is shared.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Contract.Model;
    using Melvetor.Squid.Hardware.Contract.Devices;
    using System;
    using System.Collections.Generic;

    public abstract class UhfReaderSettingBase : IUhfReaderSettings
    {
        public abstract Guid Id { get; set; }
        public abstract string DeviceName { get; set; }
        public abstract bool UseIndividualAntennaPowerSettings { get; set; }
        public abstract bool UseRxFilter { get; set; }
        public abstract double TxScanPowerPercent { get; set; }
        public abstract double RxFilterPowerDbm { get; set; }
        public abstract double TxSingulatePowerPercent { get; set; }
        public abstract double TxProgramPowerPercent { get; set; }
        public abstract bool UseSingulateRxFilter { get; set; }
        public abstract double SingulateRxFilterPowerDbm { get; set; }
        public abstract List<AntennaConfig> AntennaSettings { get; set; }
        public abstract List<ActuatorConfig> ActuatorSettings { get; set; }
        public abstract List<SensorConfig> SensorSettings { get; set; }

        /// <summary>
        /// MemberwiseClone copies only fields; if a subclass stores the lists in fields, the clone
        /// points to the same List instances, so adding an antenna through the clone also changes
        /// the original.
        /// </summary>
        public IDeviceSettings Clone()
        {
            return MemberwiseClone() as IDeviceSettings;
        }
    }
}
