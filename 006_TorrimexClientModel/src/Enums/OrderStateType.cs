namespace Torrimex.Client.Model.Enums
{
    public enum OrderStateType
    {
        /// <summary>
        /// The explicit values 0 to 7 fix each state. Open is the default.
        /// </summary>
        Open = 0,

        Allocating = 1,

        Allocated = 2,

        Dispatched = 3,

        Receiving = 4,

        Received = 5,

        Completed = 6,

        Cancelled = 7,
        /// <summary>
        /// Names the callers use, appended so the existing values stay fixed.
        /// </summary>
        Active,
        PartFilled,
        AllocationInProgress,
        AllocationReady,
        AwaitingAllocation,
        Close,
        Complete,
        Dispatching,
        InRepair,
        PartialReceiving,
        ReceiveInProgress,
        ReceiveReady,
        Transfering,
        Void
    }
}
