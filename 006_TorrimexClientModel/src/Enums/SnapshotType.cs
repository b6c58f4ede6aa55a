namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Add is 0, so an unset snapshot type adds.
/// </summary>
public enum SnapshotType
{
    /// <summary>
    /// Adds to portal server items list
    /// </summary>
    Add,
    /// <summary>
    /// Removes from portal server items list
    /// </summary>
    Remove,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    QuantityOnly
}
