namespace Melvetor.Squid.Hardware.Messages
{
    using Melvetor.Squid.Hardware.Enum;
    using Melvetor.Squid.Messaging.Messages;

    /// <summary>
    /// Sent when the battery moves into another charge band.
    /// </summary>
    public class DeviceBatteryStateChangeMessage : MelvetorMessage
    {
        /// <summary>
        /// The band left.
        /// </summary>
        public BatteryLevelState OldState { get; }

        /// <summary>
        /// The band entered.
        /// </summary>
        public BatteryLevelState NewState { get; }

        /// <summary>
        /// The charge left, in percent.
        /// </summary>
        public int BatteryPercent { get; }

        /// <summary>
        /// Whether the RFID reader may run in the new band.
        /// </summary>
        public bool CanUseRfidReader { get; }

        public DeviceBatteryStateChangeMessage(BatteryLevelState oldState, BatteryLevelState newState, int batteryPercent, bool canUseRfidReader)
        {
            OldState = oldState;
            NewState = newState;
            BatteryPercent = batteryPercent;
            CanUseRfidReader = canUseRfidReader;
        }
    }
}
