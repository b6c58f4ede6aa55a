/*
 * Has one member per integration event, 47 in all, implicitly numbered from 0, each named to match
 * a boolean switch on FileIntegrationService. This enum lists SKU, person and place right after
 * items, while that class puts place and person there and SKU after collections. Map between them
 * by name, and add new members only at the end, because an insertion renumbers every later member.
 */
namespace Navigator.SharedKernel.Enums
{
    public enum FileIntegrationPreferenceType
    {
        ItemCreate = 0,
        ItemUpdate,
        ItemDelete,
        ItemMovement,
        ItemTagChange,

        SkuCreate,
        SkuUpdate,
        SkuDelete,

        PersonCreate,
        PersonUpdate,
        PersonDelete,

        PlaceCreate,
        PlaceUpdate,
        PlaceDelete,

        CollectionCreate,
        CollectionUpdate,
        CollectionComplete,
        CollectionDelete,

        CollectionItemMovement,

        OrderCreate,
        OrderUpdate,
        OrderDelete,
        OrderStateChange,
        OrderAddSnapshot,

        InventoryComplete,
        InventoryStateChanged,
        CycleCountResolved,

        PortalStatusChange,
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
        TaskStateChanged
    }
}
