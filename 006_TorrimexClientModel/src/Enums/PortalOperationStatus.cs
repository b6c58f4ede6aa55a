namespace Torrimex.Client.Model.Enums;

public enum PortalOperationStatus
{
    /// <summary>
    /// Offline is 0, so an unset portal status reads as Offline.
    /// </summary>
    Offline = 0,
    OnlineIncomplete = 1,
    OnlineOperational = 2,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Error = 3,
    NotConnected = 4,
    Ok = 5
}
