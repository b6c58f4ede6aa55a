/*
 * Declares a contract for registering IDeviceButtonEventProvider instances and exposing KeyEvent,
 * whose handlers receive DeviceButtonEventArgs.
 */
using System;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.Contract.Services;
using Melvetor.Squid.Hardware.EventArgs;

namespace Melvetor.Squid.Hardware.Contract.Services
{
    public interface IDeviceButtonService
    {
        event EventHandler<DeviceButtonEventArgs> KeyEvent;
        void RegisterDeviceButtonEventProvider(IDeviceButtonEventProvider provider);
    }
}
