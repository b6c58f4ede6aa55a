/*
 * Holds search keys for order lines and for the SKU and item a line may point to. The first class
 * extends AdvancedSearchPropertyBase and mixes three kinds of key: undotted keys for the line and
 * its order header, Sku.-prefixed paths into the line's SKU, and Item.-prefixed paths into its
 * item. The other two classes have no base, so they offer only their own keys, and every one of
 * their values starts with Sku. or Item. Strings in the two sets are not all equal for the same
 * field, so take each key from the class the consumer expects.
 */
namespace Navigator.SharedKernel.Constants
{

    public class AdvancedSearchOrderLineProperties : AdvancedSearchPropertyBase
    {
        public const string OrderLineType = "OrderLineType";

        public const string OrderSkuId = "Sku.Id";
        public const string OrderSkuName = "Sku.Name";
        public const string OrderSkuDescription = "Sku.Description";

        public const string OrderSkuCompanyPrefix = "Sku.CompanyPrefix";
        public const string OrderSkuCustomPrefix = "Sku.CustomPrefix";
        public const string OrderSkuItemReference = "Sku.ItemReference";
        public const string OrderSkuIndicator = "Sku.Indicator";
        public const string OrderSkuNumber = "Sku.SkuNumber";
        public const string OrderBarcodeNumber = "Sku.BarcodeNumber";
        public const string OrderSkuType = "Sku.SkuType";
        /// <summary>
        /// The text here is Sku.EncodingType, while the SKU class below uses Sku.SkuEncodingType
        /// for its EncodingType key.
        /// </summary>
        public const string OrderSkuEncodingType = "Sku.EncodingType";
        /// <summary>
        /// The item code key sits under the Sku segment, not the Item segment.
        /// </summary>
        public const string OrderItemCode = "Sku.ItemCode";

        public const string OrderItemId = "Item.Id";
        public const string OrderItemName = "Item.Name";
        public const string OrderItemDescription = "Item.Description";
        public const string OrderItemTagNumber = "Item.TagNumber";
        public const string OrderItemAssetNumber = "Item.AssetNumber";
        public const string OrderItemState = "Item.State";

        public const string RequiredCount = "RequiredCount";
        public const string AllocatedCount = "AllocatedCount";
        public const string ReceivedCount = "ReceivedCount";

        public const string OrderLineNotes = "OrderLineNotes";

        /// <summary>
        /// From here on the keys are undotted and name order-header fields such as places, customer
        /// and state, even though they belong to the order-line class.
        /// </summary>
        public const string Id = "Id";
        public const string CustomerOrderNumber = "CustomerOrderNumber";
        public const string Comments = "Comments";
        public const string ToPlaceId = "ToPlaceId";
        public const string ToPlaceName = "ToPlaceName";
        public const string ToPlaceCode = "ToPlaceCode";
        public const string ToPlaceGln = "ToPlaceGln";
        public const string FromPlaceId = "FromPlaceId";
        public const string FromPlaceName = "FromPlaceName";
        public const string FromPlaceCode = "FromPlaceCode";
        public const string FromPlaceGln = "FromPlaceGln";

        public const string CustomerId = "CustomerId";
        public const string CustomerCompany = "CustomerCompany";
        public const string CustomerContactName = "CustomerContactName";
        public const string CustomerAddress = "CustomerAddress";

        public const string OrderType = "OrderType";
        public const string DeliverToPersonId = "DeliverToPersonId";
        public const string DeliverToPersonName = "DeliverToPersonName";
        public const string OrderState = "OrderState";
        public const string CompletedOn = "CompletedOn";
    }
    /// <summary>
    /// Holds dotted SKU keys only, each starting with Sku. Unlike the first class, this set also
    /// has keys for inner quantity, unit cost, cost level and template.
    /// </summary>
    public class AdvancedSearchOrderLineSkuProperties
    {
        public const string Id = "Sku.Id";
        public const string Name = "Sku.Name";
        public const string Description = "Sku.Description";
        public const string SkuNumber = "Sku.SkuNumber";
        public const string BarcodeNumber = "Sku.BarcodeNumber";
        public const string CompanyPrefix = "Sku.CompanyPrefix";
        public const string ItemReference = "Sku.ItemReference";
        public const string Indicator = "Sku.Indicator";
        public const string CustomPrefix = "Sku.CustomPrefix";
        public const string SkuType = "Sku.SkuType";
        public const string EncodingType = "Sku.SkuEncodingType";
        public const string InnerQuantity = "Sku.InnerQuantity";
        public const string ItemCode = "Sku.ItemCode";
        public const string UnitCost = "Sku.UnitCost";
        public const string IsSkuLevelCost = "Sku.IsSkuLevelCost";
        public const string TemplateId = "Sku.TemplateId";
        public const string TemplateName = "Sku.TemplateName";
    }

    /// <summary>
    /// Holds item keys prefixed with Item. They mirror the single-segment
    /// AdvancedSearchItemProperties keys, but leave out the assigned-place, parent-item and
    /// extended-value keys.
    /// </summary>
    public class AdvancedSearchOrderLineItemProperties
    {
        public const string Id = "Item.Id";
        public const string Name = "Item.Name";
        public const string AssetNumber = "Item.AssetNumber";
        public const string SkuId = "Item.SkuId";
        public const string SkuName = "Item.SkuName";

        public const string SkuNumber = "Item.SkuNumber";
        public const string SkuBarcodeNumber = "Item.SkuBarcodeNumber";

        /// <summary>
        /// The item's place and person fields sit one segment after Item., for example
        /// Item.PlaceName rather than Item.Place.Name.
        /// </summary>
        public const string PlaceId = "Item.PlaceId";
        public const string PlaceName = "Item.PlaceName";
        public const string PlaceLeftBower = "Item.PlaceLeftBower";
        public const string PlaceRightBower = "Item.PlaceRightBower";
        public const string DateLastMoved = "Item.DateLastMoved";

        public const string PersonId = "Item.PersonId";
        public const string PersonGivenName = "Item.PersonGivenName";
        public const string PersonSurname = "Item.PersonSurname";
        public const string PersonName = "Item.PersonName";
        public const string PersonEmail = "Item.PersonEmail";

        public const string TagNumber = "Item.TagNumber";
        public const string TagType = "Item.TagType";

        public const string State = "Item.State";
        public const string Description = "Item.Description";
        public const string UnitCost = "Item.UnitCost";
    }
}
