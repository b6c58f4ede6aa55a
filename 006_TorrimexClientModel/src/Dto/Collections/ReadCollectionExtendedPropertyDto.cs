/*
 * Extends an entity extended property with summary objects for the item, place, person or
 * collection its value refers to.
 */
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Model.Dto.Collections
{
    public class ReadCollectionExtendedPropertyDto : ReadEntityExtendedPropertyDto
    {
        public CItemSummaryDto Item { get; set; }
        public CPlaceSummaryDto Place { get; set; }
        public CPersonSummaryDto Person { get; set; }
        public CCollectionSummaryDto Collection { get; set; }

        /// <summary>
        /// Chooses the name by ExtendedPropertyDataType. A person gives GivenName, plus a space and
        /// Surname when Surname is not empty, so "X" and "Y" give "X Y". A missing person gives "",
        /// while a missing item, place or collection gives null, and any other data type gives "".
        /// </summary>
        public string GetReferencedEntityName()
        {
            switch (ExtendedPropertyDataType)
            {
                case TemplateDataTypes.Item:
                    return Item?.Name;
                case TemplateDataTypes.Person:
                    return Person?.GivenName + (string.IsNullOrEmpty(Person?.Surname) ? "" : " " + Person?.Surname);
                case TemplateDataTypes.Place:
                    return Place?.Name;
                case TemplateDataTypes.Collection:
                    return Collection?.Name;
            }

            return "";
        }
    }
}
