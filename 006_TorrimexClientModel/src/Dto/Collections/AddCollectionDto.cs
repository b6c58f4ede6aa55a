/*
 * Request body for creating a collection from a template: name, description, start date, template
 * id and one write entry per template extended property. The template-based constructors walk
 * template.TemplateExtendedPropertyList in order and add one WriteEntityExtendedPropertyDto per
 * property, keyed by its ExtendedPropertyId. Values come either at random from
 * TorrimexHelpers.GetRandomExtPropValue or from caller-supplied ids for Item, Place, Person and
 * Collection properties.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Templates;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class AddCollectionDto
    {
        /// <summary>
        /// Null allowed, server sets value
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Null allowed, server sets value
        /// </summary>
        public string Description { get; set; }
        public Guid TemplateId { get; set; }
        /// <summary>
        /// Must have a value, user deems the date that the collection was started
        /// </summary>
        public DateTime? StartDate { get; set; }

        public IList<WriteEntityExtendedPropertyDto> CollectionExtendedPropertyList { get; set; }

        /// <summary>
        /// Creates the property list empty. A call with no arguments binds here rather than to the
        /// start-date constructor, since C# prefers the overload that needs no default values.
        /// </summary>
        public AddCollectionDto()
        {
            CollectionExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();
        }
        public AddCollectionDto(DateTime? startDate = null)
        {
            StartDate = startDate;
        }

        /// <summary>
        /// With addRandomValues false, every template property gets an entry with only its id set.
        /// With true, Item, Place, Person and Collection properties get no entry at all, and the
        /// rest get a random value. Example: a template with one Item and three other properties
        /// yields four entries without values, or three random ones.
        /// </summary>
        public AddCollectionDto(TemplateDetailDto template, DateTime? startDate = null,
            Boolean addRandomValues = false, String name = "", string description = "")
        {
            Name = name;
            Description = description;
            StartDate = startDate;
            TemplateId = template.Id;
            CollectionExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();

            foreach (var templateProperty in template.TemplateExtendedPropertyList)
            {
                //don't randomly generate these types of properties
                if (addRandomValues &&
                    (templateProperty.ExtendedPropertyDataType == TemplateDataTypes.Item ||
                     templateProperty.ExtendedPropertyDataType == TemplateDataTypes.Place ||
                     templateProperty.ExtendedPropertyDataType == TemplateDataTypes.Person ||
                     templateProperty.ExtendedPropertyDataType == TemplateDataTypes.Collection))
                {
                    continue;
                }

                var collectionEp = new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = templateProperty.ExtendedPropertyId
                };

                if (addRandomValues)
                {
                    // The data type must be set here: the null-forgiving operator only silences
                    // the compiler, and .Value on a null type throws InvalidOperationException.
                    collectionEp.Value = TorrimexHelpers.GetRandomExtPropValue(templateProperty.ExtendedPropertyDataType!.Value,
                        templateProperty.EpOptions);
                }

                CollectionExtendedPropertyList.Add( collectionEp);
            }

            return;
        }

        /// <summary>
        /// Unlike the constructor above, every template property gets an entry. The four reference
        /// types take the matching id string, which stays empty unless passed, and all other types
        /// get a random value. Example: a template with one Person and two text properties gives
        /// three entries, the Person one holding personGuid.
        /// </summary>
        public AddCollectionDto(TemplateDetailDto template, String name = "", String description = "", 
            DateTime? startDate = null, string itemGuid = "", string placeGuid = "", 
            string personGuid = "", string collectionGuid = "")
        {
            Name = name;
            Description = description;
            StartDate = startDate;
            TemplateId = template.Id;
            CollectionExtendedPropertyList = new List<WriteEntityExtendedPropertyDto>();

            foreach (var templateProperty in template.TemplateExtendedPropertyList)
            {
                var collectionEp = new WriteEntityExtendedPropertyDto
                {
                    ExtendedPropertyId = templateProperty.ExtendedPropertyId
                };

                switch (templateProperty.ExtendedPropertyDataType)
                {
                    case TemplateDataTypes.Item:
                        collectionEp.Value = itemGuid;
                        break;
                    case TemplateDataTypes.Place:
                        collectionEp.Value = placeGuid;
                        break;
                    case TemplateDataTypes.Person:
                        collectionEp.Value = personGuid;
                        break;
                    case TemplateDataTypes.Collection:
                        collectionEp.Value = collectionGuid;
                        break;
                    default:
                        // A property with no data type reaches this branch, and .Value then throws
                        // InvalidOperationException.
                        collectionEp.Value = TorrimexHelpers.GetRandomExtPropValue(templateProperty.ExtendedPropertyDataType.Value,
                            templateProperty.EpOptions);
                        break;
                }

                CollectionExtendedPropertyList.Add(collectionEp);
            }

            return;
        }
    }
}
