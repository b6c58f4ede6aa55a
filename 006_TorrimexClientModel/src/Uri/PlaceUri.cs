/*
 * Route segments for the place service and for system places, covering filtered and detailed
 * listing, create, update, delete, tags, geo zones, media, managers, required items and SKU
 * counts. Most are fixed strings, while the methods append Guids as path segments or add query
 * parameters. Casing varies from route to route, so each value must be copied exactly.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class PlaceUri
    {
        #region Fields

        public static string ServiceName => "Api/Places";

        public static string GetPlaces => "GetFilteredPlaces";

        public static string CreatePlace => "CreatePlace";

        public static string UpdatePlace => "UpdatePlace";

        public static string BatchDeletePlaces => "BatchDeletePlaces";

        public static string UpdatePlaceTag => "UpdatePlaceTag";

        public static string UpdatePlaceGeoZone => "UpdatePlaceGeoZone";

        /// <summary>
        /// The name says MinMaxLevel, but the segment is setplacerequireditem.
        /// </summary>
        public static string SetPlaceMinMaxLevel => "setplacerequireditem";

        public static string GetDetailedPlaces => "GetDetailedPlaces";

        public static string UploadMedia => "UploadMedia";

        /// <summary>
        /// The SKU count and variance routes are all lowercase, and each has a bulk counterpart.
        /// </summary>
        public static string SetPlaceSkuCurrentCount => "setplaceskucurrentcount";

        public static string BulkSetPlaceSkuCurrentCount => "bulksetplaceskucurrentcount";

        public static string AdjustPlaceSkuCurrentCount => "adjustplaceskucurrentcount";

        public static string BulkAdjustPlaceSkuCurrentCount => "bulkadjustplaceskucurrentcount";

        public static string SetPlaceSkuAllowedVariance => "setplaceskuallowedvariance";

        public static string BulkSetPlaceSkuAllowedVariance => "bulksetplaceskuallowedvariance";

        public static string AddPlaceManagers => "addplacemanagers";
        public static string DeletePlaceManager => "deleteplacemanager";
        public static string BulkDeletePlaceManagers => "bulkdeleteplacemanagers";

        public static string BulkDeletePlaceSkuRequiredItem => "BulkDeletePlaceSkuRequiredItem";
        public static string GetFilteredPlaceRequiredItems => "GetFilteredPlaceRequiredItems";
        public static string GetPlaceManagers => "getplacemanagers";

        public static string GetRequiredItemsForPlace(Guid id) => $"GetRequiredItemsForPlace/{id}";
        public static string GetPlace(Guid id) => $"GetPlace/{id}";

        public static string DeletePlace(Guid id) => $"DeletePlace/{id}";

        public static string DeletePlaceRequiredItem(Guid id) => $"DeletePlaceRequiredItem/{id}";

        /// <summary>
        /// A null ticks becomes the literal text null in the path, so the route keeps two segments;
        /// ticks 5000 gives GetDeletedPlaces/5000.
        /// </summary>
        public static string GetDeletedPlaces(long? ticks)
        {
            if (ticks == null)
            {
                return $"GetDeletedPlaces/null";
            }

            return $"GetDeletedPlaces/{ticks}";
        }

        /// <summary>
        /// Both values are concatenated as given, and a null argument becomes an empty value:
        /// (Color, null) gives GetPlacesWithProperty?propertyName=Color&amp;propertyValue=.
        /// </summary>
        public static string GetPlacesWithProperty(string propertyName, string propertyValue) =>
            "GetPlacesWithProperty?propertyName=" + propertyName + "&propertyValue=" + propertyValue;

        /// <summary>
        /// The place id comes before the media id in the path.
        /// </summary>
        public static string DeleteMedia(Guid id, Guid mediaId) => $"deletemedia/{id}/{mediaId}";

        public static string SetPrimaryImage(Guid id, Guid mediaId) => $"setprimaryimage/{id}/{mediaId}";

        public static string AddPlaceEventRecord => "AddPlaceEventRecord";

        /// <summary>
        /// The system place routes mirror the place routes under their own action names.
        /// </summary>
        public static string GetSystemPlace(Guid id) => $"GetSystemPlace/{id}";

        public static string DeleteSystemPlace(Guid id) => $"DeleteSystemPlace/{id}";

        public static string CreateSystemPlace => "CreateSystemPlace";

        public static string GetFilteredSystemPlaces => "GetFilteredSystemPlaces";

        public static string UpdateSystemPlace => "UpdateSystemPlace";

        public static string UpdateSystemPlaceTag => "UpdateSystemPlaceTag";

        /// <summary>
        /// Unlike the other segments here, this one separates its words with hyphens.
        /// </summary>
        public static string GetPlacesForLookup => "Get-Filtered-Places-For-Lookup";

        /// <summary>
        /// Without includeChildren there is no query string. A bool interpolates as True or False,
        /// so true gives GetItemTagsInPlace/{placeId}?includeChildren=True.
        /// </summary>
        public static string GetItemTagsInPlace(Guid placeId, bool? includeChildren)
        {
            if (includeChildren == null)
            {
                return $"GetItemTagsInPlace/{placeId}";
            }

            return $"GetItemTagsInPlace/{placeId}?includeChildren={includeChildren}";
        }

        #endregion
    }
}
