/*
 * Lists single-segment search keys for items, with no dot in any value. They cover the item's SKU,
 * place, assigned place, person, tag, state, cost and parent item. The class extends
 * AdvancedSearchPropertyBase, so the audit keys and generic extended-property keys can be reached
 * through it as well. It also adds keys for named date and number extended values.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchItemProperties : AdvancedSearchPropertyBase
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string AssetNumber = "AssetNumber";
        public const string SkuId = "SkuId";
        public const string SkuName = "SkuName";

        public const string SkuNumber = "SkuNumber";
        public const string SkuBarcodeNumber = "SkuBarcodeNumber";

        public const string PlaceId = "PlaceId";
        public const string PlaceName = "PlaceName";
        public const string PlaceLeftBower = "PlaceLeftBower";
        public const string PlaceRightBower = "PlaceRightBower";
        /// <summary>
        /// The assigned-place keys form a second set beside the PlaceId group, so the two places
        /// can be addressed apart.
        /// </summary>
        public const string AssignedPlaceId = "AssignedPlaceId";
        public const string AssignedPlaceName = "AssignedPlaceName";
        public const string AssignedPlaceLeftBower = "AssignedPlaceLeftBower";
        public const string AssignedPlaceRightBower = "AssignedPlaceRightBower";
        public const string DateLastMoved = "DateLastMoved";

        public const string PersonId = "PersonId";
        public const string PersonGivenName = "PersonGivenName";
        public const string PersonSurname = "PersonSurname";
        public const string PersonName = "PersonName";
        public const string PersonEmail = "PersonEmail";

        public const string TagNumber = "TagNumber";
        public const string TagType = "TagType";

        public const string State = "State";
        public const string Description = "Description";
        public const string UnitCost = "UnitCost";

        public const string ParentItemId = "ParentItemId";
        public const string ParentItemName = "ParentItemName";

        /// <summary>
        /// These seven keys add named date and number kinds to the base's generic extended-property
        /// keys. Each one's text matches its constant name exactly.
        /// </summary>
        public const string ExtendedPropertyProductionDateValue = "ExtendedPropertyProductionDateValue";
        public const string ExtendedPropertyPackagingDateValue = "ExtendedPropertyPackagingDateValue";
        public const string ExtendedPropertySellByDateValue = "ExtendedPropertySellByDateValue";
        public const string ExtendedPropertyExpirationDateValue = "ExtendedPropertyExpirationDateValue";
        public const string ExtendedPropertyBatchNumberValue = "ExtendedPropertyBatchNumberValue";
        public const string ExtendedPropertySerialNumberValue = "ExtendedPropertySerialNumberValue";
        public const string ExtendedPropertyLotNumberValue = "ExtendedPropertyLotNumberValue";
    }
}
