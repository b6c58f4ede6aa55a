/*
 * Holds string keys that name the fields of an item movement record, so those fields can be
 * matched or selected by text. Dotted keys such as OldPlace.Id and Item.SkuName reach a field
 * inside a nested part, while undotted keys such as DateMoved name a field of the record itself.
 * The class has no base type, so the shared audit and extended-property keys of the
 * advanced-search classes cannot be reached through it, and item extended-property keys are
 * declared here instead. Every member is const, so its value is copied into calling code at
 * compile time, and changing a string needs those callers rebuilt.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedItemPlaceMovementProperties
    {
        public const string OldPlaceId = "OldPlace.Id";
        public const string OldPlaceName = "OldPlace.Name";
        public const string NewPlaceId = "NewPlace.Id";
        public const string NewPlaceName = "NewPlace.Name";
        public const string AgentType = "AgentType";
        public const string AgentId = "AgentId";
        public const string AgentName = "AgentName";
        public const string DateMoved = "DateMoved";
        /// <summary>
        /// These four keys say User in their text while the constant names say Person. Only the
        /// text reaches a comparison, so a constant can be renamed, but its text must stay as it
        /// is.
        /// </summary>
        public const string MovedByPersonId = "MovedByUserId";
        public const string MovedByPersonFirstName = "MovedByUserFirstName";
        public const string MovedByPersonSurName = "MovedByUserSurName";
        public const string MovedByPersonFullName = "MovedByUserFullName";
        public const string ReasonId = "ReasonId";
        public const string ReasonCode = "ReasonCode";
        public const string ReasonDescription = "ReasonDescription";
        public const string Comments = "Comments";
        public const string ItemId = "Item.Id";
        public const string ItemName = "Item.Name";
        public const string ItemAssetNumber = "Item.AssetNumber";
        public const string ItemSkuId = "Item.SkuId";
        public const string ItemSkuName = "Item.SkuName";
        public const string ItemSkuNumber = "Item.SkuNumber";
        public const string ItemBarcodeNumber = "Item.BarcodeNumber";
        public const string ItemPersonId = "Item.PersonId";
        public const string ItemPersonGivenName = "Item.PersonGivenName";
        public const string ItemPersonSurname = "Item.PersonSurname";
        /// <summary>
        /// The full-name key's text is Item.PersonName, not Item.PersonFullName.
        /// </summary>
        public const string ItemPersonFullName = "Item.PersonName";
        public const string ItemPersonEmail = "Item.PersonEmail";
        public const string ItemTagNumber = "Item.TagNumber";
        public const string ItemTagType = "Item.TagType";
        public const string ItemState = "Item.State";
        public const string ItemDescription = "Item.Description";
        public const string ItemUnitCost = "Item.UnitCost";

        /// <summary>
        /// The extended-property keys carry the word Item in their text but no dot, unlike the
        /// Item. fields above.
        /// </summary>
        public const string ItemExtendedPropertyId = "ItemExtendedPropertyId";
        public const string ItemExtendedPropertyStringValue = "ItemExtendedPropertyStringValue";
        public const string ItemExtendedPropertyDateValue = "ItemExtendedPropertyDateValue";
        public const string ItemExtendedPropertyDateTimeValue = "ItemExtendedPropertyDateTimeValue";
        public const string ItemExtendedPropertyNumberValue = "ItemExtendedPropertyNumberValue";
        public const string ItemExtendedPropertyDecimalValue = "ItemExtendedPropertyDecimalValue";
        public const string ItemExtendedPropertyBoolValue = "ItemExtendedPropertyBoolValue";
        public const string ItemExtendedPropertyOptionValue = "ItemExtendedPropertyOptionValue";
        public const string ItemExtendedPropertyProductionDateValue = "ItemExtendedPropertyProductionDateValue";
        public const string ItemExtendedPropertyPackagingDateValue = "ItemExtendedPropertyPackagingDateValue";
        public const string ItemExtendedPropertySellByDateValue = "ItemExtendedPropertySellByDateValue";
        public const string ItemExtendedPropertyExpirationDateValue = "ItemExtendedPropertyExpirationDateValue";
        public const string ItemExtendedPropertyBatchNumberValue = "ItemExtendedPropertyBatchNumberValue";
        public const string ItemExtendedPropertySerialNumberValue = "ItemExtendedPropertySerialNumberValue";
        public const string ItemExtendedPropertyLotNumberValue = "ItemExtendedPropertyLotNumberValue";
    }
}
