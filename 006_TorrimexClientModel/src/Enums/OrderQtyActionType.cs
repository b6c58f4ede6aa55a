namespace Torrimex.Client.Model.Enums;

/// <summary>
/// Exact is 0, so unless set otherwise only an exact quantity match is allocated, dispatched or
/// received.
/// </summary>
public enum OrderQtyActionType
{
    /// <summary>
    /// Allocate/Dispatch/Receive only if the order's resulting qty is exact to the order's expected qty
    /// </summary>
    Exact,
    /// <summary>
    /// Allocate/Dispatch/Receive only if the order's resulting qty is over the order's expected qty
    /// </summary>
    OverOnly,
    /// <summary>
    /// Allocate/Dispatch/Receive only if the order's resulting qty is under the order's expected qty
    /// </summary>
    UnderOnly,
    /// <summary>
    /// Allocate/Dispatch/Receive the order regardless of Qty
    /// </summary>
    All,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Ignore,
    Warn
}
