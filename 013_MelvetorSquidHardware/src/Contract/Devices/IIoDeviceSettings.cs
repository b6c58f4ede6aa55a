namespace Melvetor.Squid.Hardware.Contract.Devices
{
    using Melvetor.Squid.Hardware.Model;
    using System.Collections.Generic;

    /// <summary>
    /// Settings of a device with digital outputs (actuators) and inputs (sensors).
    /// </summary>
    public interface IIoDeviceSettings : IDeviceSettings
    {
        /// <summary>
        /// One entry per output port.
        /// </summary>
        List<ActuatorConfig> ActuatorSettings { get; set; }

        /// <summary>
        /// One entry per input port.
        /// </summary>
        List<SensorConfig> SensorSettings { get; set; }
    }
}
