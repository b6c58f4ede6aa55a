/*
 * Holds one boolean switch per kind of domain event, 47 in all, grouped by entity from items
 * through tasks. None of the switches has an initializer, so every one is false on a new instance
 * until it is set. Each switch shares its name with a member of FileIntegrationPreferenceType, so
 * the two can be matched one for one by name.
 */
namespace Navigator.SharedKernel.AgentStatic
{
    public class FileIntegrationService : IAgent
    {
        public bool ItemCreate { get; set; }

        public bool ItemUpdate { get; set; }

        public bool ItemDelete { get; set; }

        public bool ItemMovement { get; set; }

        public bool ItemTagChange { get; set; }
        /// <summary>
        /// Here places and then persons follow items, and SKUs come after collections.
        /// FileIntegrationPreferenceType instead lists SKU, person and place right after items.
        /// Matching the two by position would pair the wrong members, so map between them by name.
        /// </summary>
        public bool PlaceCreate { get; set; }
        public bool PlaceUpdate { get; set; }
        public bool PlaceDelete { get; set; }

        public bool PersonCreate { get; set; }
        public bool PersonUpdate { get; set; }
        public bool PersonDelete { get; set; }

        public bool CollectionCreate { get; set; }
        public bool CollectionUpdate { get; set; }
        public bool CollectionComplete { get; set; }
        public bool CollectionDelete { get; set; }

        public bool CollectionItemMovement { get; set; }

        public bool SkuCreate { get; set; }
        public bool SkuUpdate { get; set; }
        public bool SkuDelete { get; set; }

        public bool OrderCreate { get; set; }
        public bool OrderUpdate { get; set; }
        public bool OrderDelete { get; set; }
        public bool OrderStateChange { get; set; }
        public bool OrderAddSnapshot { get; set; }

        public bool InventoryComplete { get; set; }

        public bool InventoryStateChanged { get; set; }
        public bool CycleCountResolved { get; set; }

        public bool PortalStatusChange { get; set; }

        public bool EventRecordCreated { get; set; }

        public bool ServiceMasterCreated { get; set; }
        public bool ServiceMasterUpdated { get; set; }
        public bool ServiceMasterDeleted { get; set; }

        public bool ServiceRecordCreated { get; set; }
        public bool ServiceRecordUpdated { get; set; }
        public bool ServiceRecordDeleted { get; set; }
        public bool ServiceRecordCompleted { get; set; }
        public bool ServiceRecordStateChanged { get; set; }

        public bool TaskScheduleCreated { get; set; }
        public bool TaskScheduleUpdated { get; set; }
        public bool TaskScheduleDeleted { get; set; }
        public bool TaskScheduleCompleted { get; set; }
        public bool TaskScheduleStateChanged { get; set; }

        public bool TaskCreated { get; set; }
        public bool TaskUpdated { get; set; }
        public bool TaskDeleted { get; set; }
        public bool TaskCompleted { get; set; }
        public bool TaskStateChanged { get; set; }
    }
}
