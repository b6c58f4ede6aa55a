namespace Torrimex.Client.Model.Enums;

public enum OrderProcessStage
{
    /// <summary>
    /// CannotProcess is 0, so an unset stage allows no processing.
    /// </summary>
    CannotProcess,
    CanAllocate,
    CanReceive,
    CanDispatch,
    /// <summary>
    /// Names the callers use, appended so the existing values stay fixed.
    /// </summary>
    Allocating,
    Receiving
}
