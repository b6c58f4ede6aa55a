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
        Stopped = 7
    }
}
