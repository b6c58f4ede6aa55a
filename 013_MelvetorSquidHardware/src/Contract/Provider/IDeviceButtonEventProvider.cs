/*
 * Declares one event through which a provider reports device button presses as
 * DeviceButtonEventArgs.
 */
using System;
using Melvetor.Squid.Hardware.EventArgs;

namespace Melvetor.Squid.Hardware.Contract.Provider
{
    public interface IDeviceButtonEventProvider
    {
        event EventHandler<DeviceButtonEventArgs> KeyEvent;
    }
}
