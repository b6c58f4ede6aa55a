namespace Torrimex.Client.Model.Enums;

public enum PortalAntennaOperationStatus
{
    /// <summary>
    /// Disconnected is 0 and Unknown is -1, so an unset antenna status reads as Disconnected.
    /// </summary>
    Unknown = -1,
    Disconnected = 0,
    Idle = 1,
    Operating = 2,
    Disabled = 3,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    NotConnected = 4,
    TryingToConnect = 5
}
