/*
 * Transaction kinds logged for an order. They cover creation, snapshots, each allocate, receive,
 * dispatch and complete outcome, cancellation and manual steps.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum OrderTransactionType
    {
        Created,
        Updated,
        Snapshot,
        AppendTags,
        Allocating,
        Allocated,
        AllocateFailed,
        Receiving,
        Received,
        ReceiveFailed,
        Dispatched,
        DispatchFailed,
        Completed,
        CompleteFailed,
        Cancelled,
        ManualAllocation,
        ManualReceive
    }
}
