/*
 * Extension methods that turn cache request types into their enum member names and back, and tell
 * reference-typed extended properties apart from plain ones.
 */
using Torrimex.Client.Model.Dto.Collections;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflineCollectionRepoHelpers
    {
        /// <summary>
        /// ToString gives the member name, which ToCollectionRequestType parses back to the same
        /// value.
        /// </summary>
        public static string AsString(this CollectionCacheRequestTypes type)
        {
            return type.ToString();
        }

        public static CollectionCacheRequestTypes ToCollectionRequestType(this string str)
        {
            // TryParse is case-sensitive and also accepts numeric text; null or unknown text makes
            // it return false, so the result falls through to Invalid instead of throwing.
            if (System.Enum.TryParse(str, out CollectionCacheRequestTypes type))
                return type;

            return CollectionCacheRequestTypes.Invalid;
        }

        /// <summary>
        /// True when the property holds a link to an item, place, person or collection.
        /// </summary>
        public static bool IsReferenceTypeExtendedProperty(this ReadCollectionExtendedPropertyDto property)
        {
            switch (property.ExtendedPropertyDataType)
            {
                case TemplateDataTypes.Item:
                case TemplateDataTypes.Place:
                case TemplateDataTypes.Person:
                case TemplateDataTypes.Collection:
                    return true;
                // Every other data type counts as a plain value, so new enum members are
                // non-reference until listed here.
                default:
                    return false;
            }
        }
    }
}
