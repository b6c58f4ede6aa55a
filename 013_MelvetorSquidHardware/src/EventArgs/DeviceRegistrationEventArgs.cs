/*
 * Reports that a device was registered or unregistered, and holds the device and the action, both
 * fixed at construction. The static DeviceRegistered and DeviceUnregistered helpers build the two
 * cases without naming the enum.
 */
using Melvetor.Squid.Hardware.Contract.Devices;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class DeviceRegistrationEventArgs : System.EventArgs
    {
        public enum RegistrationAction
        {
            Registered,
            Unregistered
        }

        public IDevice Device { get; }
        public RegistrationAction Action { get; }

        public DeviceRegistrationEventArgs(IDevice device, RegistrationAction registrationAction)
        {
            Device = device;
            Action = registrationAction;
        }

        public static DeviceRegistrationEventArgs DeviceRegistered(IDevice device)
        {
            return new DeviceRegistrationEventArgs(device, RegistrationAction.Registered);
        }

        public static DeviceRegistrationEventArgs DeviceUnregistered(IDevice device)
        {
            return new DeviceRegistrationEventArgs(device, RegistrationAction.Unregistered);
        }
    }
}
