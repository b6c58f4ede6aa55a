namespace Torrimex.Client.Model.Enums;

public enum PortalOperationStatus
{
    /// <summary>
    /// Offline is 0, so an unset portal status reads as Offline.
    /// </summary>
    Offline = 0,
    OnlineIncomplete = 1,
    OnlineOperational = 2,
}
