namespace Torrimex.Client.Model.Enums;

public enum PortalDeviceOperationStatus
{
    /// <summary>
    /// Unlike the antenna status, Unknown here is 4 and Offline is the default 0.
    /// </summary>
    Offline = 0,
    Idle = 1,
    PartiallyOperating = 2,
    FullyOperating = 3,
    Unknown = 4,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    NotConnected = 5,
    Ok = 6,
    TryingToConnect = 7,
    Error = 8
}
