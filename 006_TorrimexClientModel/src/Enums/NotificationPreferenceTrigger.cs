/*
 * Events a user can be notified about: task, order-stage, cycle count and inventory completions.
 */
namespace Torrimex.Client.Model.Enums;

public enum NotificationPreferenceTrigger
{
    TaskCompleted,
    OrderAllocated,
    OrderDispatched,
    OrderReceived,
    OrderCompleted,
    CycleCountCompleted,
    InventoryCompleted
}
