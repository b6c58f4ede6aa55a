namespace Melvetor.Squid.Hardware.Messages
{
    using Melvetor.Squid.Hardware.Contract.Devices;
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Messaging.Messages;

    /// <summary>
    /// Sent when a device enters a new operational state.
    /// </summary>
    public class DeviceStateTransitionMessage : MelvetorMessage
    {
        /// <summary>
        /// The device whose state changed.
        /// </summary>
        public IDevice Device { get; }

        /// <summary>
        /// The state entered.
        /// </summary>
        public DeviceState State { get; }

        public DeviceStateTransitionMessage(IDevice device, DeviceState state)
        {
            Device = device;
            State = state;
        }
    }
}
