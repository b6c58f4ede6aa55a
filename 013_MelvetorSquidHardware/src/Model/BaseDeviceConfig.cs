/*
 * Minimal IDeviceSettings that carries only an Id and a device name.
 */
namespace Melvetor.Squid.Hardware.Model
{
    using Melvetor.Squid.Contract.Model;
    using Melvetor.Squid.Hardware.Contract.Devices;
    using System;

    public class BaseDeviceConfig : IDeviceSettings
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string DeviceName { get; set; }

        /// <summary>
        /// MemberwiseClone copies fields shallowly, so the clone keeps the same Id as the original.
        /// </summary>
        public IDeviceSettings Clone()
        {
            return MemberwiseClone() as IDeviceSettings;
        }
    }
}
