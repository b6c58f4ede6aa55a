namespace Melvetor.Squid.Hardware.Contract.Services
{
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Holds the devices: registers and resolves them through the device factories, releases
    /// them, looks up their sensors, actuators and antennas, and connects, starts and stops them
    /// all.
    /// </summary>
    public interface IDeviceService
    {
        /// <summary>
        /// Raised when a device is registered or released.
        /// </summary>
        event EventHandler<DeviceRegistrationEventArgs> DeviceRegistrationEvent;

        /// <summary>
        /// Returns a held device of type T (with the id when given), else one a factory creates.
        /// </summary>
        T Resolve<T>(Guid? id = null) where T : class, IDevice;

        /// <summary>
        /// Returns the held device with the settings' id (settings applied), else one a factory
        /// creates from the settings.
        /// </summary>
        T Resolve<T>(IDeviceSettings settings) where T : class, IDevice;

        /// <summary>
        /// Returns a held device of the type, else one a factory creates.
        /// </summary>
        T Resolve<T>(DeviceType deviceType) where T : class, IDevice;

        /// <summary>
        /// Returns the held device with the settings' id (settings applied), else one a factory
        /// creates from the settings.
        /// </summary>
        IDevice Resolve(IDeviceSettings settings);

        /// <summary>
        /// Returns the held device with the id, or null.
        /// </summary>
        IDevice Resolve(Guid id);

        /// <summary>
        /// Returns a held device of the type, else one a factory creates.
        /// </summary>
        IDevice Resolve(DeviceType deviceType);

        /// <summary>
        /// Resolves a device of type T from its settings.
        /// </summary>
        T RegisterDevice<T>(IDeviceSettings settings) where T : class, IDevice;

        /// <summary>
        /// Resolves a device from its settings.
        /// </summary>
        IDevice RegisterDevice(IDeviceSettings settings);

        /// <summary>
        /// True when a device is held: the first held one connected, or one with the name.
        /// </summary>
        bool IsAvailable(string deviceName = null);

        /// <summary>
        /// True when a device of type T (with the name, when given) is held.
        /// </summary>
        bool IsAvailable<T>(string deviceName = null) where T : IDevice;

        /// <summary>
        /// True when a device of type T with the id is held.
        /// </summary>
        bool IsAvailable<T>(Guid id) where T : IDevice;

        /// <summary>
        /// True when a device with the id is held.
        /// </summary>
        bool IsAvailable(Guid id);

        /// <summary>
        /// True when a device of type T and of the device type is held.
        /// </summary>
        bool IsAvailable<T>(DeviceType deviceType) where T : IDevice;

        /// <summary>
        /// True when a device of the device type is held.
        /// </summary>
        bool IsAvailable(DeviceType deviceType);

        /// <summary>
        /// Releases a device of type T (with the name, when given).
        /// </summary>
        bool UnregisterDevice<T>(string deviceName = null) where T : IDevice;

        /// <summary>
        /// Releases a device of type T (with the name, when given), then stops and disconnects it.
        /// </summary>
        bool Release<T>(string deviceName = null) where T : IDevice;

        /// <summary>
        /// Releases the device with the id.
        /// </summary>
        bool UnregisterDevice(Guid id);

        /// <summary>
        /// Releases the device with the id, then stops and disconnects it.
        /// </summary>
        bool Release(Guid id);

        /// <summary>
        /// Releases the devices with the ids.
        /// </summary>
        bool UnRegisterDevices(IEnumerable<Guid> ids);

        /// <summary>
        /// Releases every device.
        /// </summary>
        bool UnRegisterAllDevices();

        /// <summary>
        /// The sensor with the id on any IO device, or null.
        /// </summary>
        ISensor GetSensorById(Guid id);

        /// <summary>
        /// The actuator with the id on any IO device, or null.
        /// </summary>
        IActuator GetActuatorById(Guid id);

        /// <summary>
        /// The sensors with the ids.
        /// </summary>
        IEnumerable<ISensor> GetSensorListById(IEnumerable<Guid> ids);

        /// <summary>
        /// The actuators with the ids.
        /// </summary>
        IEnumerable<IActuator> GetActuatorListById(IEnumerable<Guid> ids);

        /// <summary>
        /// Every sensor of every IO device.
        /// </summary>
        IList<ISensor> GetAllSensors();

        /// <summary>
        /// Every actuator of every IO device.
        /// </summary>
        IList<IActuator> GetAllActuators();

        /// <summary>
        /// The antenna with the id on any reader, or null.
        /// </summary>
        IAntenna GetAntennaById(Guid id);

        /// <summary>
        /// The antennas with the ids.
        /// </summary>
        IEnumerable<IAntenna> GetAntennaListById(IEnumerable<Guid> ids);

        /// <summary>
        /// Every antenna of every reader.
        /// </summary>
        IList<IAntenna> GetAllAntennas();

        /// <summary>
        /// The devices held.
        /// </summary>
        IEnumerable<IDevice> GetDevices();

        /// <summary>
        /// Connects every device; true when all connected.
        /// </summary>
        Task<bool> ConnectAllDevices(bool reconnectForeverOnFail = false, bool startOperatingOnConnect = true);

        /// <summary>
        /// Disconnects every device.
        /// </summary>
        void DisconnectAllDevices();

        /// <summary>
        /// Starts every device; true when all started.
        /// </summary>
        bool StartAllDevices();

        /// <summary>
        /// Stops every device.
        /// </summary>
        void StopAllDevices();
    }
}
