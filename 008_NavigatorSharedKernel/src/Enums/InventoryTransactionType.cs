/*
 * Inventory transaction kinds, implicitly numbered 0 to 6, with Created as the default.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum InventoryTransactionType
    {
        Created = 0,
        SnapshotAdded,
        ValidatonFailed,
        PendingApproval,
        Approved,
        Rejected,
        Completed
    }
}
