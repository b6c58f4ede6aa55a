/*
 * Lists the search keys for collections. Plain keys name the collection's own fields, and dotted
 * paths reach into the values held in its extended-property list. Each path starts with
 * CollectionExtendedPropertyList, then gives the kind of record the value refers to (Item, Place,
 * Person or Collection), then that record's field. The class extends AdvancedSearchPropertyBase,
 * and const members are static, so the shared audit and extended-property keys can also be reached
 * through this class's name.
 */
namespace Navigator.SharedKernel.Constants
{
    public class AdvancedSearchCollectionProperties : AdvancedSearchPropertyBase
    {
        /// <summary>
        /// These undotted keys name the collection's own fields. DateCreated and the other audit
        /// keys come from the base class, not from here.
        /// </summary>
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Description = "Description";
        public const string Active = "Active";
        public const string TemplateName = "TemplateName";
        public const string TemplateId = "TemplateId";
        public const string StartDate = "StartDate";
        public const string EndDate = "EndDate";

        /// <summary>
        /// These paths reach an item held as an extended-property value. The groups that follow add
        /// the item's SKU, place, person, state and tag fields under the same Item segment.
        /// </summary>
        public const string ExtendedPropertyItemValueId = "CollectionExtendedPropertyList.Item.Id";
        public const string ExtendedPropertyItemValueName = "CollectionExtendedPropertyList.Item.Name";
        public const string ExtendedPropertyItemValueDescription = "CollectionExtendedPropertyList.Item.Description";

        public const string ExtendedPropertyItemValueSkuId = "CollectionExtendedPropertyList.Item.SkuId";
        public const string ExtendedPropertyItemValueSkuName = "CollectionExtendedPropertyList.Item.SkuName";
        public const string ExtendedPropertyItemValueSkuNumber = "CollectionExtendedPropertyList.Item.SkuNumber";
        /// <summary>
        /// The barcode key's text is Item.SkuBarcodeNumber, so the text includes Sku although the
        /// constant name does not.
        /// </summary>
        public const string ExtendedPropertyItemValueBarcodeNumber = "CollectionExtendedPropertyList.Item.SkuBarcodeNumber";

        public const string ExtendedPropertyItemValuePlaceId = "CollectionExtendedPropertyList.Item.PlaceId";
        public const string ExtendedPropertyItemValuePlaceName = "CollectionExtendedPropertyList.Item.PlaceName";
        public const string ExtendedPropertyItemValueDateLastMoved = "CollectionExtendedPropertyList.Item.DateLastMoved";

        public const string ExtendedPropertyItemValuePersonId = "CollectionExtendedPropertyList.Item.PersonId";
        public const string ExtendedPropertyItemValuePersonGivenName = "CollectionExtendedPropertyList.Item.PersonGivenName";
        public const string ExtendedPropertyItemValuePersonSurame = "CollectionExtendedPropertyList.Item.PersonSurame";
        public const string ExtendedPropertyItemValuePersonEmail = "CollectionExtendedPropertyList.Item.PersonEmail";

        public const string ExtendedPropertyItemValueState = "CollectionExtendedPropertyList.Item.State";

        public const string ExtendedPropertyItemValueTagNumber = "CollectionExtendedPropertyList.Item.TagNumber";
        public const string ExtendedPropertyItemValueTagType = "CollectionExtendedPropertyList.Item.TagType";

        public const string ExtendedPropertyItemValuePlaceLeftBower = "CollectionExtendedPropertyList.Item.PlaceLeftBower";
        public const string ExtendedPropertyItemValuePlaceRightBower = "CollectionExtendedPropertyList.Item.PlaceRightBower";

        /// <summary>
        /// Place values offer only identity, template and tag keys. No place-value key reaches any
        /// further into the place.
        /// </summary>
        public const string ExtendedPropertyPlaceValueId = "CollectionExtendedPropertyList.Place.Id";
        public const string ExtendedPropertyPlaceValueName = "CollectionExtendedPropertyList.Place.Name";
        public const string ExtendedPropertyPlaceValueDescription = "CollectionExtendedPropertyList.Place.Description";

        public const string ExtendedPropertyPlaceValueTemplateId = "CollectionExtendedPropertyList.Place.TemplateId";
        public const string ExtendedPropertyPlaceValueTemplateName = "CollectionExtendedPropertyList.Place.TemplateName";

        public const string ExtendedPropertyPlaceValueTagNumber = "CollectionExtendedPropertyList.Place.TagNumber";
        public const string ExtendedPropertyPlaceValueTagType = "CollectionExtendedPropertyList.Place.TagType";

        /// <summary>
        /// Person values have the widest set of keys: identity, template and tag, plus the person's
        /// place, including its LeftBower and RightBower keys.
        /// </summary>
        public const string ExtendedPropertyPersonValueId = "CollectionExtendedPropertyList.Person.Id";
        public const string ExtendedPropertyPersonValueGivenName = "CollectionExtendedPropertyList.Person.GivenName";
        public const string ExtendedPropertyPersonValueSurname = "CollectionExtendedPropertyList.Person.Surname";
        public const string ExtendedPropertyPersonValueEmail = "CollectionExtendedPropertyList.Person.Email";

        public const string ExtendedPropertyPersonValueTemplateId = "CollectionExtendedPropertyList.Person.TemplateId";
        public const string ExtendedPropertyPersonValueTemplateName = "CollectionExtendedPropertyList.Person.TemplateName";

        public const string ExtendedPropertyPersonValueTagNumber = "CollectionExtendedPropertyList.Person.TagNumber";
        public const string ExtendedPropertyPersonValueTagType = "CollectionExtendedPropertyList.Person.TagType";

        public const string ExtendedPropertyPersonValuePlaceId = "CollectionExtendedPropertyList.Person.PlaceId";
        public const string ExtendedPropertyPersonValuePlaceName = "CollectionExtendedPropertyList.Person.PlaceName";

        public const string ExtendedPropertyPersonValuePlaceLeftBower = "CollectionExtendedPropertyList.Person.PlaceLeftBower";
        public const string ExtendedPropertyPersonValuePlaceRightBower = "CollectionExtendedPropertyList.Person.PlaceRightBower";

        /// <summary>
        /// Collection values can be matched only by Id or Name.
        /// </summary>
        public const string ExtendedPropertyCollectionValueId = "CollectionExtendedPropertyList.Collection.Id";
        public const string ExtendedPropertyCollectionValueName = "CollectionExtendedPropertyList.Collection.Name";
    }
}
