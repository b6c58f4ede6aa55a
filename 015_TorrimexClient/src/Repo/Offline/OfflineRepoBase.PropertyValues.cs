/*
 * Builds PropertyUpdateComparisonValue results, each holding a raw Value string and a
 * human-readable ValueDisplay, for one property of a given template data type. GetPropertyValue
 * reads from an object whose linked entity is held as a summary DTO in a property named after the
 * data type, so the display name comes from the object itself. GetWriteDtoPropertyValue reads from
 * an object that holds only a "Value" property. For linked types it parses that value as a Guid
 * and looks the entity up in the local context to get its name. Both methods take the caller's
 * PropertyInfo array for the reflected object's type instead of reflecting on it themselves.
 */
using System;
using System.Linq;
using System.Reflection;
using Torrimex.Client.Context;
using Torrimex.Client.Contract.Repo.Offline;
using Torrimex.Client.Model.Dto;
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Dto.Items;
using Torrimex.Client.Model.Dto.Persons;
using Torrimex.Client.Model.Dto.Places;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Model;

namespace Torrimex.Client.Repo.Offline
{
    public abstract partial class OfflineRepoBase<TSummaryEntity, TDetailEntity> : IBaseOfflineRepo
        where TSummaryEntity : EntityDtoBase
        where TDetailEntity : TSummaryEntity
    {
        /// <summary>
        /// Returns a result with both fields null when reflectedObject is null or the expected
        /// property is missing from props. For linked types, Value is the entity Id and
        /// ValueDisplay its name.
        /// </summary>
        private PropertyUpdateComparisonValue GetPropertyValue(TemplateDataTypes dataType, PropertyInfo[] props, object reflectedObject)
        {
            var propertyValue = new PropertyUpdateComparisonValue();

            PropertyInfo prop = null;

            switch (dataType)
            {
                // Handles every data type not listed below. It reads a property named "Value" and
                // uses its string form for both Value and ValueDisplay.
                default:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = reflectedObject == null ? null : prop?.GetValue(reflectedObject)?.ToString();
                    propertyValue.ValueDisplay = propertyValue.Value;
                    break;

                //Get summary name
                case TemplateDataTypes.Item:
                    prop = props.FirstOrDefault(p => p.Name == "Item");

                    // The property must hold a CItemSummaryDto or null, otherwise the cast throws
                    // InvalidCastException.
                    var item = reflectedObject != null ? (CItemSummaryDto)prop?.GetValue(reflectedObject) : null;
                    propertyValue.Value = item?.Id.ToString();
                    propertyValue.ValueDisplay = item?.Name;
                    break;

                case TemplateDataTypes.Person:
                    prop = props.FirstOrDefault(p => p.Name == "Person");

                    var person = reflectedObject != null ? (CPersonSummaryDto)prop?.GetValue(reflectedObject) : null;
                    propertyValue.Value = person?.Id.ToString();
                    // String concatenation treats null as empty, so a missing person gives the
                    // single space " " rather than null, and GivenName "Ann" with Surname "Lee"
                    // gives "Ann Lee".
                    propertyValue.ValueDisplay = person?.GivenName + " " + person?.Surname;
                    break;

                case TemplateDataTypes.Place:
                    prop = props.FirstOrDefault(p => p.Name == "Place");

                    var place = reflectedObject != null ? (CPlaceSummaryDto)prop?.GetValue(reflectedObject) : null;
                    propertyValue.Value = place?.Id.ToString();
                    propertyValue.ValueDisplay = place?.Name;
                    break;

                case TemplateDataTypes.Collection:
                    prop = props.FirstOrDefault(p => p.Name == "Collection");

                    var col = reflectedObject != null ? (CCollectionSummaryDto)prop?.GetValue(reflectedObject) : null;
                    propertyValue.Value = col?.Id.ToString();
                    propertyValue.ValueDisplay = col?.Name;
                    break;
            }

            return propertyValue;
        }

        /// <summary>
        /// Every branch reads the "Value" property. Only the display text differs: for linked types
        /// it comes from a database lookup by Id, not from a nested summary object.
        /// </summary>
        private PropertyUpdateComparisonValue GetWriteDtoPropertyValue(TemplateDataTypes dataType, PropertyInfo[] props, object reflectedObject)
        {
            var propertyValue = new PropertyUpdateComparisonValue();

            PropertyInfo prop = null;

            switch (dataType)
            {
                default:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = prop?.GetValue(reflectedObject)?.ToString();
                    propertyValue.ValueDisplay = propertyValue.Value;
                    break;

                //Get summary name from local db
                case TemplateDataTypes.Item:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = prop?.GetValue(reflectedObject)?.ToString();
                    // The lookup runs only when a value is present, so an empty or null value
                    // leaves ValueDisplay null. A non-empty value that is not in Guid format makes
                    // the Guid constructor throw FormatException.
                    if (!string.IsNullOrEmpty(propertyValue.Value))
                    {
                        var valueId = new Guid(propertyValue.Value);

                        // Each lookup opens its own context from GetContext and disposes it at the
                        // end of the block. An Id with no matching local row leaves ValueDisplay
                        // null.
                        using (var ctx = GetContext())
                        {
                            var item = ctx.Set<ItemDetailDto>().FirstOrDefault(i => i.Id == valueId);
                            propertyValue.ValueDisplay = item?.Name;
                        }
                    }

                    break;

                case TemplateDataTypes.Person:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = prop?.GetValue(reflectedObject)?.ToString();

                    if (!string.IsNullOrEmpty(propertyValue.Value))
                    {
                        var valueId = new Guid(propertyValue.Value);

                        using (var ctx = GetContext())
                        {
                            var person = ctx.Set<PersonDetailDto>().FirstOrDefault(i => i.Id == valueId);
                            // As in GetPropertyValue, an unmatched Id yields " " here rather than
                            // null, because null names concatenate as empty strings.
                            propertyValue.ValueDisplay = person?.GivenName + " " + person?.Surname;
                        }
                    }

                    break;

                case TemplateDataTypes.Place:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = prop?.GetValue(reflectedObject)?.ToString();

                    if (!string.IsNullOrEmpty(propertyValue.Value))
                    {
                        var valueId = new Guid(propertyValue.Value);

                        using (var ctx = GetContext())
                        {
                            var place = ctx.Set<PlaceDetailDto>().FirstOrDefault(i => i.Id == valueId);
                            propertyValue.ValueDisplay = place?.Name;
                        }
                    }

                    break;

                case TemplateDataTypes.Collection:
                    prop = props.FirstOrDefault(p => p.Name == "Value");
                    propertyValue.Value = prop?.GetValue(reflectedObject)?.ToString();

                    if (!string.IsNullOrEmpty(propertyValue.Value))
                    {
                        var valueId = new Guid(propertyValue.Value);

                        using (var ctx = GetContext())
                        {
                            // Collections are resolved against CollectionDetailDto rows, so
                            // ValueDisplay is found only for collections already stored locally.
                            var collection = ctx.Set<CollectionDetailDto>().FirstOrDefault(i => i.Id == valueId);
                            propertyValue.ValueDisplay = collection?.Name;
                        }
                    }

                    break;
            }

            return propertyValue;
        }
    }
}
