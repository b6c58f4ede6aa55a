/*
 * Lists search keys for orders. Undotted keys name the order's own fields, and prefixed paths
 * reach into the order's SKU list (OrderSkuList.) and item list (OrderItemList.). Extending
 * AdvancedSearchPropertyBase brings in the shared audit and generic extended-property keys, and
 * the class adds named date and number extended-value keys on top. The same field can have
 * different text in the order-line class: the customer is CustomerName here, but CustomerCompany
 * and CustomerContactName there.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchOrderProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string CustomerOrderNumber = "CustomerOrderNumber";
        public const string Comments = "Comments";
        public const string ToPlaceId = "ToPlaceId";
        public const string ToPlaceName = "ToPlaceName";
        public const string FromPlaceId = "FromPlaceId";
        public const string FromPlaceName = "FromPlaceName";
        public const string CustomerId = "CustomerId";
        public const string CustomerName = "CustomerName";
        public const string DeliverToPersonId = "DeliverToPersonId";
        public const string DeliverToPersonName = "DeliverToPersonName";
        public const string OrderType = "OrderType";
        public const string OrderState = "OrderState";
        public const string CompletedOn = "CompletedOn";

        /// <summary>
        /// Each SKU key is OrderSkuList. followed by one SKU field name, one dot deep.
        /// </summary>
        public const string OrderSkuId = "OrderSkuList.Id";
        public const string OrderSkuName = "OrderSkuList.Name";
        public const string OrderSkuDescription = "OrderSkuList.Description";

        public const string OrderSkuCompanyPrefix = "OrderSkuList.CompanyPrefix";
        public const string OrderSkuCustomPrefix = "OrderSkuList.CustomPrefix";
        public const string OrderSkuItemReference = "OrderSkuList.ItemReference";
        public const string OrderSkuIndicator = "OrderSkuList.Indicator";
        public const string OrderSkuNumber = "OrderSkuList.SkuNumber";
        public const string OrderBarcodeNumber = "OrderSkuList.BarcodeNumber";
        public const string OrderSkuType = "OrderSkuList.SkuType";
        public const string OrderSkuEncodingType = "OrderSkuList.EncodingType";

        /// <summary>
        /// These keys repeat the item class's named extended-value texts exactly.
        /// </summary>
        public const string ExtendedPropertyProductionDateValue = "ExtendedPropertyProductionDateValue";
        public const string ExtendedPropertyPackagingDateValue = "ExtendedPropertyPackagingDateValue";
        public const string ExtendedPropertySellByDateValue = "ExtendedPropertySellByDateValue";
        public const string ExtendedPropertyExpirationDateValue = "ExtendedPropertyExpirationDateValue";
        public const string ExtendedPropertyBatchNumberValue = "ExtendedPropertyBatchNumberValue";
        public const string ExtendedPropertySerialNumberValue = "ExtendedPropertySerialNumberValue";
        public const string ExtendedPropertyLotNumberValue = "ExtendedPropertyLotNumberValue";

        /// <summary>
        /// Only four item-list keys exist: Id, Name, TagNumber and AssetNumber.
        /// </summary>
        public const string OrderItemId = "OrderItemList.Id";
        public const string OrderItemName = "OrderItemList.Name";
        public const string OrderItemTagNumber = "OrderItemList.TagNumber";
        public const string OrderItemAssetNumber = "OrderItemList.AssetNumber";
    }
}
