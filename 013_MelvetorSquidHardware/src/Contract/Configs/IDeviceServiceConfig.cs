namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// How the device service treats a device it has just registered.
    /// </summary>
    public interface IDeviceServiceConfig
    {
        /// <summary>
        /// Connect each device as soon as it is registered.
        /// </summary>
        bool ConnectOnDeviceCreation { get; }

        /// <summary>
        /// Keep retrying a connection that fails.
        /// </summary>
        bool ContinuallyReconnectToDevice { get; }

        /// <summary>
        /// Start each device once it connects.
        /// </summary>
        bool StartUponConnect { get; }
    }
}
