/*
 * Enumerates device states with explicit values zero through nine; the upper-case members are
 * aliases sharing those values, and Unlicensed and BatteryLow have none.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum DeviceState
    {
        Disconnected = 0,
        Connected = 1,
        Unlicensed = 2,
        BatteryLow = 3,
        Initialising = 4,
        Operating = 5,
        Stopping = 6,
        Stopped = 7,
        New = 8,
        Committing = 9,
        // The upper-case names of the portal status mapping.
        OFFLINE = Disconnected,
        /// <summary>
        /// Because aliases share values, ToString on a value such as 1 may yield either Connected
        /// or IDLE.
        /// </summary>
        IDLE = Connected,
        CONNECTING = Initialising,
        OPERATING = Operating,
        DISCONNECTING = Stopping,
        PAUSED = Stopped,
        NEW = New,
        COMMITTING = Committing
    }
}
