/*
 * Background task kinds with explicit values 0 to 10. They cover inventory snapshots, resolution
 * and management, cycle count resolution, and order processing steps.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum BackgroundTaskType
    {
        AddInventorySnapshot = 0,
        AddInventorySnapshotAndComplete = 1,
        ResolveInventory = 2,
        ResolveInventoryWithoutInput = 3,
        ResolveCycleCount = 4,
        AddOrderSnapshot = 5,
        ManageInventory = 6,
        AllocateOrder = 7,
        ReceiveOrder = 8,
        DispatchOrder = 9,
        CompleteOrder = 10
    }
}
