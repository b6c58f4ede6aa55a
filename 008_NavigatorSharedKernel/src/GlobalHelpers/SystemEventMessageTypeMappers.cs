/*
 * Translates between three enums: from file integration preference types to system event types and
 * back, and from system event types to user notification types. The preference-to-event direction
 * throws NotSupportedException for any value it does not list, while both event-based directions
 * return null instead, so their callers must handle an empty result. The two directions are not
 * inverses: several event types map to preferences that have no way back, and two event types
 * share one preference.
 */
using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class SystemEventMessageTypeMappers
    {
        /// <summary>
        /// Extension method in which each listed preference yields one event type, e.g.
        /// FileIntegrationPreferenceType.SkuUpdate returns SystemEventType.SkuUpdated. A value with
        /// no case reaches the default and throws, and that includes the task, task schedule,
        /// service master and service record preferences the reverse method produces:
        /// SystemEventType.TaskCreated converted to a preference and back throws
        /// NotSupportedException.
        /// </summary>
        public static SystemEventType ToSystemEventMessageType(this FileIntegrationPreferenceType fileIntegrationPreferenceType)
        {
            switch (fileIntegrationPreferenceType)
            {
                case FileIntegrationPreferenceType.ItemCreate:
                    return SystemEventType.ItemCreated;
                case FileIntegrationPreferenceType.ItemUpdate:
                    return SystemEventType.ItemUpdated;
                case FileIntegrationPreferenceType.ItemDelete:
                    return SystemEventType.ItemDeleted;
                // ItemMovement and CollectionItemMovement are separate preferences and map to
                // separate event types, ItemMoved and CollectionItemMoved.
                case FileIntegrationPreferenceType.ItemMovement:
                    return SystemEventType.ItemMoved;
                case FileIntegrationPreferenceType.ItemTagChange:
                    return SystemEventType.ItemTagChanged;
                case FileIntegrationPreferenceType.SkuCreate:
                    return SystemEventType.SkuCreated;
                case FileIntegrationPreferenceType.SkuUpdate:
                    return SystemEventType.SkuUpdated;
                case FileIntegrationPreferenceType.SkuDelete:
                    return SystemEventType.SkuDeleted;
                case FileIntegrationPreferenceType.PersonCreate:
                    return SystemEventType.PersonCreated;
                case FileIntegrationPreferenceType.PersonUpdate:
                    return SystemEventType.PersonUpdated;
                case FileIntegrationPreferenceType.PersonDelete:
                    return SystemEventType.PersonDeleted;
                case FileIntegrationPreferenceType.PlaceCreate:
                    return SystemEventType.PlaceCreated;
                case FileIntegrationPreferenceType.PlaceUpdate:
                    return SystemEventType.PlaceUpdated;
                case FileIntegrationPreferenceType.PlaceDelete:
                    return SystemEventType.PlaceDeleted;
                case FileIntegrationPreferenceType.CollectionCreate:
                    return SystemEventType.CollectionCreated;
                case FileIntegrationPreferenceType.CollectionUpdate:
                    return SystemEventType.CollectionUpdated;
                case FileIntegrationPreferenceType.CollectionComplete:
                    return SystemEventType.CollectionCompleted;
                case FileIntegrationPreferenceType.CollectionDelete:
                    return SystemEventType.CollectionDeleted;
                case FileIntegrationPreferenceType.CollectionItemMovement:
                    return SystemEventType.CollectionItemMoved;
                case FileIntegrationPreferenceType.OrderCreate:
                    return SystemEventType.OrderCreated;
                case FileIntegrationPreferenceType.OrderUpdate:
                    return SystemEventType.OrderUpdated;
                case FileIntegrationPreferenceType.OrderDelete:
                    return SystemEventType.OrderDeleted;
                // OrderStateChange always comes back as OrderStateChanged and never as
                // OrderCompleted, even though the reverse method maps both of those event types to
                // it.
                case FileIntegrationPreferenceType.OrderStateChange:
                    return SystemEventType.OrderStateChanged;
                case FileIntegrationPreferenceType.OrderAddSnapshot:
                    return SystemEventType.OrderSnapshotAdded;
                case FileIntegrationPreferenceType.InventoryComplete:
                    return SystemEventType.InventoryCompleted;
                case FileIntegrationPreferenceType.InventoryStateChanged:
                    return SystemEventType.InventoryStateChanged;
                case FileIntegrationPreferenceType.CycleCountResolved:
                    return SystemEventType.CycleCountResolved;
                // PortalStatusChange has its own case but throws the same NotSupportedException as
                // the default, because it has no event type in this mapping.
                case FileIntegrationPreferenceType.PortalStatusChange:
                    throw new NotSupportedException();
                case FileIntegrationPreferenceType.EventRecordCreated:
                    return SystemEventType.EventRecordCreated;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Extension method that returns null rather than throwing when an event type has no
        /// preference. It covers more kinds than ToSystemEventMessageType, because the task
        /// schedule, task, service master and service record types appear only here.
        /// </summary>
        public static FileIntegrationPreferenceType? ToFileIntegrationPreferenceType(this SystemEventType systemEventMessageType)
        {
            // InventoryCreated has no case and gives null.
            switch (systemEventMessageType)
            {
                // Each listed event type returns its preference counterpart. For example,
                // SystemEventType.PlaceUpdated gives FileIntegrationPreferenceType.PlaceUpdate,
                // which ToSystemEventMessageType turns back into PlaceUpdated.
                case SystemEventType.ItemCreated:
                    return FileIntegrationPreferenceType.ItemCreate;

                case SystemEventType.ItemUpdated:
                    return FileIntegrationPreferenceType.ItemUpdate;

                case SystemEventType.ItemDeleted:
                    return FileIntegrationPreferenceType.ItemDelete;

                case SystemEventType.ItemMoved:
                    return FileIntegrationPreferenceType.ItemMovement;

                case SystemEventType.ItemTagChanged:
                    return FileIntegrationPreferenceType.ItemTagChange;

                case SystemEventType.SkuCreated:
                    return FileIntegrationPreferenceType.SkuCreate;

                case SystemEventType.SkuUpdated:
                    return FileIntegrationPreferenceType.SkuUpdate;

                case SystemEventType.SkuDeleted:
                    return FileIntegrationPreferenceType.SkuDelete;

                case SystemEventType.PlaceCreated:
                    return FileIntegrationPreferenceType.PlaceCreate;

                case SystemEventType.PlaceUpdated:
                    return FileIntegrationPreferenceType.PlaceUpdate;

                case SystemEventType.PlaceDeleted:
                    return FileIntegrationPreferenceType.PlaceDelete;

                case SystemEventType.PersonCreated:
                    return FileIntegrationPreferenceType.PersonCreate;

                case SystemEventType.PersonUpdated:
                    return FileIntegrationPreferenceType.PersonUpdate;

                case SystemEventType.PersonDeleted:
                    return FileIntegrationPreferenceType.PersonDelete;

                case SystemEventType.CollectionCreated:
                    return FileIntegrationPreferenceType.CollectionCreate;

                case SystemEventType.CollectionUpdated:
                    return FileIntegrationPreferenceType.CollectionUpdate;

                case SystemEventType.CollectionDeleted:
                    return FileIntegrationPreferenceType.CollectionDelete;

                case SystemEventType.CollectionCompleted:
                    return FileIntegrationPreferenceType.CollectionComplete;

                case SystemEventType.CollectionItemMoved:
                    return FileIntegrationPreferenceType.CollectionItemMovement;

                case SystemEventType.OrderCreated:
                    return FileIntegrationPreferenceType.OrderCreate;

                case SystemEventType.OrderUpdated:
                    return FileIntegrationPreferenceType.OrderUpdate;

                case SystemEventType.OrderDeleted:
                    return FileIntegrationPreferenceType.OrderDelete;

                // OrderCompleted and OrderStateChanged both collapse onto OrderStateChange.
                // Converting OrderCompleted to a preference and back gives OrderStateChanged, so
                // the completed distinction is lost.
                case SystemEventType.OrderCompleted:
                    return FileIntegrationPreferenceType.OrderStateChange;

                case SystemEventType.OrderStateChanged:
                    return FileIntegrationPreferenceType.OrderStateChange;

                case SystemEventType.OrderSnapshotAdded:
                    return FileIntegrationPreferenceType.OrderAddSnapshot;

                case SystemEventType.EventRecordCreated:
                    return FileIntegrationPreferenceType.EventRecordCreated;

                // Task Schedule
                case SystemEventType.TaskScheduleCreated:
                    // The task schedule, task, service master and service record preferences
                    // returned from here down have no case in ToSystemEventMessageType, so passing
                    // any of them back through it throws.
                    return FileIntegrationPreferenceType.TaskScheduleCreated;

                case SystemEventType.TaskScheduleUpdated:
                    return FileIntegrationPreferenceType.TaskScheduleUpdated;

                case SystemEventType.TaskScheduleDeleted:
                    return FileIntegrationPreferenceType.TaskScheduleDeleted;

                case SystemEventType.TaskScheduleCompleted:
                    return FileIntegrationPreferenceType.TaskScheduleCompleted;

                case SystemEventType.TaskScheduleStateChanged:
                    return FileIntegrationPreferenceType.TaskScheduleStateChanged;

                // Task
                case SystemEventType.TaskCreated:
                    return FileIntegrationPreferenceType.TaskCreated;

                case SystemEventType.TaskUpdated:
                    return FileIntegrationPreferenceType.TaskUpdated;

                case SystemEventType.TaskDeleted:
                    return FileIntegrationPreferenceType.TaskDeleted;

                case SystemEventType.TaskCompleted:
                    return FileIntegrationPreferenceType.TaskCompleted;

                case SystemEventType.TaskStateChanged:
                    return FileIntegrationPreferenceType.TaskStateChanged;

                //Service Master
                case SystemEventType.ServiceMasterCreated:
                    return FileIntegrationPreferenceType.ServiceMasterCreated;

                case SystemEventType.ServiceMasterUpdated:
                    return FileIntegrationPreferenceType.ServiceMasterUpdated;

                case SystemEventType.ServiceMasterDeleted:
                    return FileIntegrationPreferenceType.ServiceMasterDeleted;

                //Service Record
                case SystemEventType.ServiceRecordCreated:
                    return FileIntegrationPreferenceType.ServiceRecordCreated;
                case SystemEventType.ServiceRecordUpdated:
                    return FileIntegrationPreferenceType.ServiceRecordUpdated;
                case SystemEventType.ServiceRecordDeleted:
                    return FileIntegrationPreferenceType.ServiceRecordDeleted;
                case SystemEventType.ServiceRecordCompleted:
                    return FileIntegrationPreferenceType.ServiceRecordCompleted;
                case SystemEventType.ServiceRecordStateChanged:
                    return FileIntegrationPreferenceType.ServiceRecordStateChanged;

                //Inventory
                case SystemEventType.InventoryCompleted:
                    // InventoryCompleted maps to InventoryComplete, which maps back to
                    // InventoryCompleted, so inventory completion survives a round trip through
                    // both methods.
                    return FileIntegrationPreferenceType.InventoryComplete;

                case SystemEventType.InventoryStateChanged:
                    return FileIntegrationPreferenceType.InventoryStateChanged;

                case SystemEventType.CycleCountResolved:
                    return FileIntegrationPreferenceType.CycleCountResolved;

                //UserNotification
                case SystemEventType.UserNotificationDeleted:
                // UserNotificationDeleted shares the default's null result, and its empty case
                // label changes nothing at run time.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Groups event types into user notification categories and returns null for every event
        /// type not listed. It is independent of the preference mapping: InventoryCreated gives
        /// null there but Inventory here.
        /// </summary>
        public static UserNotificationType? ToUserNotificationType(this SystemEventType systemEventMessageType)
        {
            switch (systemEventMessageType)
            {
                // Created and completed inventory events share one category. Both InventoryCreated
                // and InventoryCompleted return UserNotificationType.Inventory, while
                // InventoryStateChanged is not listed and returns null.
                case SystemEventType.InventoryCreated:
                case SystemEventType.InventoryCompleted:
                    return UserNotificationType.Inventory;
                case SystemEventType.CycleCountResolved:
                    return UserNotificationType.CycleCount;
                // Only a state change yields the Order category. OrderCreated, OrderUpdated,
                // OrderCompleted and the other order events fall to the default and give null.
                case SystemEventType.OrderStateChanged:
                    return UserNotificationType.Order;
                // Four task events share the Task category. TaskStateChanged is not among them and
                // gives null.
                case SystemEventType.TaskCreated:
                case SystemEventType.TaskUpdated:
                case SystemEventType.TaskDeleted:
                case SystemEventType.TaskCompleted:
                    return UserNotificationType.Task;
                default:
                    return null;
            }
        }
    }
}
