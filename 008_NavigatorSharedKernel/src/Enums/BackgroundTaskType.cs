/*
 * Background job kinds: inventory snapshot and resolve jobs take 0 to 4, order snapshot and tag
 * jobs 5 and 6, inventory management 7, and the order stage jobs 8 to 11.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum BackgroundTaskType
    {
        AddInventorySnapshot = 0,
        AddInventorySnapshotAndComplete,
        ResolveInventory,
        ResolveInventoryWithoutInput,
        ResolveCycleCount,

        AddOrderSnapshot,
        AppendTagsToOrder,

        ManageInventory,

        AllocateOrder,
        ReceiveOrder,
        DispatchOrder,
        CompleteOrder
    }
}
