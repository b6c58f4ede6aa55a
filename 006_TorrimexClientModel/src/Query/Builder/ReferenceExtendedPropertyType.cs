/*
 * Names the fields of an item, place, person or collection that a reference extended property can
 * point at, grouped by the prefixes ItemValue, PlaceValue, PersonValue and CollectionValue. Values
 * are implicit and positional, running from ItemValueId 0 to CollectionValueName 34, so adding a
 * member anywhere but the end renumbers all later ones.
 */
namespace Torrimex.Client.Model.Query.Builder
{
    public enum ReferenceExtendedPropertyType
    {
        ItemValueId,
        ItemValueName,
        ItemValueDescription,
        ItemValueSkuId,
        ItemValueSkuName,
        ItemValueSkuNumber,
        ItemValuePlaceId,
        ItemValuePlaceName,
        ItemValueDateLastMoved,
        ItemValuePersonId,
        ItemValuePersonGivenName,
        ItemValuePersonSurame,
        ItemValuePersonEmail,
        ItemValueState,
        ItemValueTagNumber,
        ItemValueTagType,
        ItemValuePlaceLeftBower,
        ItemValuePlaceRightBower,
        PlaceValueId,
        PlaceValueName,
        PlaceValueDescription,
        PlaceValueTemplateId,
        PlaceValueTemplateName,
        PlaceValueTagNumber,
        PlaceValueTagType,
        PersonValueId,
        PersonValueGivenName,
        PersonValueSurname,
        PersonValueEmail,
        PersonValueTemplateName,
        PersonValueTagNumber,
        PersonValueTagType,
        PersonValuePlaceName,
        CollectionValueId,
        CollectionValueName,
    }
}
