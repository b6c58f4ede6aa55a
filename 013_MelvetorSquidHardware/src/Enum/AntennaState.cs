namespace Melvetor.Squid.Hardware.Enum
{
    /// <summary>
    /// Unknown is -1 so that a default of 0 reads as Disconnected, not Unknown.
    /// </summary>
    public enum AntennaState
    {
        Unknown = -1,
        Disconnected = 0,
        Connected = 1,
        Operating = 2,
        Disabled = 3,
        Active = Operating,
        // The upper-case names of the portal status mapping.
        DISCONNECTED = Disconnected,
        IDLE = Connected,
        OPERATING = Operating,
        DISABLED = Disabled
    }
}
