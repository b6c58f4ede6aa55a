/*
 * Lists the kinds of system event, grouped by the entity they concern: items, SKUs, persons,
 * places, collections, orders, inventories, event records, service masters and records, task
 * schedules, tasks and notifications. As a plain enum with no set values, each member's number is
 * its position from zero.
 */
namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// Kinds of system event. Written by name on the wire (string enum converter), so renaming a
    /// member changes the wire format; new members go at the end.
    /// </summary>
    public enum SystemEventType
    {
        ItemCreated,
        ItemUpdated,
        ItemDeleted,
        ItemMoved,
        ItemTagChanged,

        SkuCreated,
        SkuUpdated,
        SkuDeleted,

        PersonCreated,
        PersonUpdated,
        PersonDeleted,

        PlaceCreated,
        PlaceUpdated,
        PlaceDeleted,

        CollectionCreated,
        CollectionUpdated,
        CollectionCompleted,
        CollectionDeleted,
        CollectionItemMoved,

        OrderCreated,
        OrderUpdated,
        OrderDeleted,
        OrderStateChanged,
        OrderCompleted,
        OrderSnapshotAdded,

        InventoryCreated,
        InventoryCompleted,
        InventoryStateChanged,
        CycleCountResolved,

        EventRecordCreated,

        ServiceMasterCreated,
        ServiceMasterUpdated,
        ServiceMasterDeleted,

        ServiceRecordCreated,
        ServiceRecordUpdated,
        ServiceRecordDeleted,
        ServiceRecordCompleted,
        ServiceRecordStateChanged,

        TaskScheduleCreated,
        TaskScheduleUpdated,
        TaskScheduleDeleted,
        TaskScheduleCompleted,
        TaskScheduleStateChanged,

        TaskCreated,
        TaskUpdated,
        TaskDeleted,
        TaskCompleted,
        TaskStateChanged,

        UserNotificationDeleted,

        /// <summary>
        /// These two do not belong to an entity group; the last keeps its upper-case name with
        /// underscores, and since members are written by name, that exact text is its value on the
        /// wire.
        /// </summary>
        GenerateOrderResult,
        BROADCAST_BACKGROUND_TASK_INVENTORY_COMPLETE
    }
}
