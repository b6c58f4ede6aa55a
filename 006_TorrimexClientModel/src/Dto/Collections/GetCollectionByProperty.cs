/*
 * Fields a collection lookup can match on. Each member has an explicit number, so reordering the
 * list changes no value.
 */
namespace Torrimex.Client.Model.Dto.Collections
{
    public enum GetCollectionByProperty
    {
        /// <summary>
        /// Fields of the collection itself take 0 to 7.
        /// </summary>
        Id = 0,
        Name = 1,
        Description = 2,
        Active = 3,
        TemplateName = 4,
        TemplateId = 5,
        StartDate = 6,
        EndDate = 7,
        /// <summary>
        /// Values 8 to 32 cover extended properties: first the property id and name, then its typed
        /// values, then fields of the item, place, person or collection it refers to.
        /// </summary>
        ExtendedPropertyId = 8,
        ExtendedPropertyName = 9,
        ExtendedPropertyDateValue = 10,
        ExtendedPropertyStringValue = 11,
        ExtendedPropertyNumberValue = 12,
        ExtendedPropertyDecimalValue = 13,
        ExtendedPropertyBoolValue = 14,
        ExtendedPropertyOptionValue = 15,
        ExtendedPropertyItemValue = 16,
        ExtendedPropertyItemValueName = 17,
        ExtendedPropertyItemValueDateLastMoved = 18,
        ExtendedPropertyItemValueTagNumber = 19,
        ExtendedPropertyItemValuePlaceId = 20,
        ExtendedPropertyItemValuePlaceName = 21,
        ExtendedPropertyPlaceValue = 22,
        ExtendedPropertyPlaceValueName = 23,
        ExtendedPropertyPlaceValueTagNumber = 24,
        ExtendedPropertyPersonValue = 25,
        ExtendedPropertyPersonValueGivenName = 26,
        ExtendedPropertyPersonValueSurname = 27,
        ExtendedPropertyPersonValueEmail = 28,
        ExtendedPropertyPersonValueTagNumber = 29,
        ExtendedPropertyPersonValuePlaceName = 30,
        ExtendedPropertyCollectionValue = 31,
        ExtendedPropertyCollectionValueName = 32,
        /// <summary>
        /// Audit fields take 33 to 36.
        /// </summary>
        DateCreated = 33,
        CreatedByUserId = 34,
        DateLastModified = 35,
        LastModifiedByUserId = 36,
    }
}
