/*
 * Route segments for item searches with short, generic action names; StartSearch and GetItemSearch
 * put the search Guid in the path.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class ItemSearchUri
    {
        #region Fields

        public static string ServiceName => "Api/ItemSearch";

        public static string GetSearches => "GetFilteredList";

        public static string Create => "Create";

        public static string Update => "Update";

        public static string EndSearch => "EndSearch";

        /// <summary>
        /// The property FoundItems yields the segment ItemsFound.
        /// </summary>
        public static string FoundItems => "ItemsFound";

        public static string GetItemSearch(Guid id) => $"GetSingle/{id}";

        public static string StartSearch(Guid id) => $"StartSearch/{id}";

        #endregion
    }
}
