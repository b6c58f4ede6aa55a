namespace Torrimex.Client.Model.Enums;

public enum ItemStateType
{
    /// <summary>
    /// Present is 0, so an unset item state reads as Present. Restored is 11.
    /// </summary>
    Present,
    Missing,
    Moved,
    Cleared,
    Allocated,
    Received,
    Dispatched,
    Consumed,
    Reserved,
    OnLoan,
    Returned,
    Restored,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Active
}
