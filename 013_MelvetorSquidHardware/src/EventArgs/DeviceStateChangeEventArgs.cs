/*
 * Immutable notice that the device with the given Guid has moved to a new DeviceState.
 */
using Melvetor.Squid.Hardware.Enum;
using System;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class DeviceStateChangeEventArgs : System.EventArgs
    {
        public Guid DeviceId { get; }

        public DeviceState Status { get; }

        public DeviceStateChangeEventArgs(Guid deviceId, DeviceState newStatus)
        {
            DeviceId = deviceId;
            Status = newStatus;
        }
    }
}
