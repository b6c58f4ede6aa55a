/*
 * Holds configuration for the simulated IO device: its identity, configured sensor and actuator
 * ports, and whether and where the control web server runs.
 */
using Melvetor.Squid.Contract.Model;
using Melvetor.Squid.Hardware.Contract.Devices;
using System;
using System.Collections.Generic;

namespace Melvetor.Squid.Hardware.Mocks
{
    public class SimulatedIoDeviceSettings : IIoDeviceSettings
    {
        public bool UseLocalHost { get; set; }

        public IDeviceSettings Clone()
        {
            // MemberwiseClone makes a shallow copy, so a clone shares the same sensor and actuator
            // lists as the original.
            return this.MemberwiseClone() as IDeviceSettings;
        }
        public Guid Id { get; set; } = Guid.NewGuid();
        public string DeviceName { get; set; } = "SimulatedIoDevice";


        public List<Model.ActuatorConfig> ActuatorSettings { get; set; } = new List<Model.ActuatorConfig>();
        public List<Model.SensorConfig> SensorSettings { get; set; } = new List<Model.SensorConfig>();
        public bool RunWebServer { get; set; } = true;
        public int ServerPort { get; set; } = 9901;
    }
}
