namespace Melvetor.Squid.Hardware.Contract.Factory
{
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Enum;

    /// <summary>
    /// Creates devices; each overload returns null when the factory cannot make the device.
    /// </summary>
    public interface IDeviceFactory
    {
        /// <summary>
        /// Creates a device of type T with default settings.
        /// </summary>
        T CreateDevice<T>() where T : class, IDevice;

        /// <summary>
        /// Creates a device of type T from the settings.
        /// </summary>
        T CreateDevice<T>(IDeviceSettings settings) where T : class, IDevice;

        /// <summary>
        /// Creates a device of type T for the device type.
        /// </summary>
        T CreateDevice<T>(DeviceType deviceType) where T : class, IDevice;

        /// <summary>
        /// Creates a device of the device type.
        /// </summary>
        IDevice CreateDevice(DeviceType deviceType);

        /// <summary>
        /// Creates the device the settings describe.
        /// </summary>
        IDevice CreateDevice(IDeviceSettings settings);
    }
}
