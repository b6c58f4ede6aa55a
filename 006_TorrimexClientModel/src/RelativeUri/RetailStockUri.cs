/*
 * Builds relative paths for retail stock calls under the lowercase "retail/v1/stock" prefix.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class RetailStockUri
    {
        public static string ServiceName { get { return "retail/v1/stock"; } }
        /// <summary>
        /// Both values go into a query string; with the default flag the path ends in
        /// "includeSubLocations=False", because bool prints capitalized.
        /// </summary>
        public static string GetCurrentStock(Guid placeId, bool includeSubLocations = false)
        {
            return $"getcurrentstock?placeId={placeId}&includeSubLocations={includeSubLocations}";
        }

        public static string GetLatestStocktake
        {
            get { return "getlateststocktake"; }
        }
    }
}
