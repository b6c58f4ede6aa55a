/*
 * Route strings for collection calls: fixed segments for list, detail, create, update, completion,
 * property lookups and event records, and methods that build paths for one collection by Guid,
 * deleted-since queries by tick count, and a property query string.
 */
using System;

namespace Torrimex.Client.Model.Uri
{
    public static class CollectionUri
    {
        public static string ServiceName { get { return "Api/Collections"; } }

        public static string GetCollections { get { return "GetFilteredCollections"; } }
        public static string GetDetailCollections { get { return "GetFilteredCollectionDetails"; } }
        public static string CreateCollection { get { return "CreateCollection"; } }
        public static string UpdateCollection { get { return "UpdateCollection"; } }
        public static string GetCollectionsWithProperty { get { return "GetCollectionsWithProperty"; } }
        public static string CompleteCollection { get { return "CompleteCollection"; } }

        public static string GetDetailedCollections { get { return "GetDetailedCollections"; } }
        public static string GetEntitiesDetailedCollections { get { return "GetEntitiesDetailedCollections"; } }

        public static string GetCollection(Guid id)
        {
            return $"GetCollection/{id}";
        }
        /// <summary>
        /// Unlike the capitalized segments beside it, this one and the get-connote path below are
        /// lowercase, and each is returned as written.
        /// </summary>
        public static string GetAdvancedCollection(Guid id)
        {
            return $"getcollectionadvanced/{id}";
        }

        public static string GetCollectionConNote(Guid id)
        {
            return $"get-connote/{id}";
        }
        public static string DeleteCollection(Guid id)
        {
            return $"DeleteCollection/{id}";
        }

        /// <summary>
        /// A null tick count is sent as the literal segment "null"; otherwise the number follows
        /// the slash, so 100 gives "GetDeletedCollections/100".
        /// </summary>
        public static string GetDeletedCollections(long? ticks)
        {
            if (!ticks.HasValue)
                return "GetDeletedCollections/null";

            return $"GetDeletedCollections/{ticks}";
        }
        /// <summary>
        /// Reuses the GetCollectionsWithProperty segment but carries three values as query
        /// parameters, so ("Color", "Red", "Tint") gives
        /// "GetCollectionsWithProperty?propertyName=Color&amp;propertyValue=Red&amp;mappedPropertyName=Tint".
        /// </summary>
        public static string GetCollectionsWithProperty2(string propertyName, string propertyValue, string mappedPropertyName)
        {
            return $"GetCollectionsWithProperty?propertyName={propertyName}&propertyValue={propertyValue}&mappedPropertyName={mappedPropertyName}";
        }
        public static string AddCollectionEventRecord { get { return "AddCollectionEventRecord"; } }
    }
}
