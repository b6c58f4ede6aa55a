namespace Torrimex.Client.Model.Static
{
    /// <summary>
    /// Static constants
    /// Strings used to keep consistency throughout the system
    /// </summary>
    public static class TorrimexConstants
    {
        /// <summary>
        /// Deliver Sku - String definition
        /// </summary>
        public const string ServiceType_DeliverSku = "DeliverSku";
        /// <summary>
        /// Pickup Sku - String definition
        /// </summary>
        public const string ServiceType_PickupSku = "PickupSku";
        /// <summary>
        /// Deliver Item - String definition
        /// </summary>
        public const string ServiceType_DeliverItem = "DeliverItem";
        /// <summary>
        /// Pickup Item - String definition
        /// </summary>
        public const string ServiceType_PickupItem = "PickupItem";
        /// <summary>
        /// Deliver Goods - String definition
        /// </summary>
        public const string ServiceType_DeliverGoods = "DeliverGoods";
        /// <summary>
        /// Pickup Goods - String definition
        /// </summary>
        public const string ServiceType_PickupGoods = "PickupGoods";

        /// <summary>
        /// These strings match the SystemTaskActionType member names; keep them equal when renaming
        /// either side, since text must map back to the enum.
        /// </summary>
        public const string TaskActionType_Service = "Service";
        public const string TaskActionType_Inventory = "Inventory";
        public const string TaskActionType_Cyclecount = "Cyclecount";
        public const string TaskActionType_Order = "Order";
        public const string TaskActionType_ItemSearch = "ItemSearch";
    }
}
