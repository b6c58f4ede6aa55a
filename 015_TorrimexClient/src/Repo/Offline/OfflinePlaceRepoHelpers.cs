/*
 * Converts PlaceCacheRequestTypes values to and from their names. Also tests whether a
 * latitude/longitude point falls inside a polygon given as ordered PlaceGeoCoordinatesDto
 * vertices.
 */
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.Places;

namespace Torrimex.Client.Repo.Offline
{
    public static class OfflinePlaceRepoHelpers
    {
        /// <summary>
        /// Uses the enum member name, so ToPlaceRequestType parses the result back to the same
        /// value.
        /// </summary>
        public static string AsString(this PlaceCacheRequestTypes type) => type.ToString();

        public static PlaceCacheRequestTypes ToPlaceRequestType(this string str)
        {
            // Enum.TryParse here is case-sensitive and also accepts numeric strings. Null, empty
            // or unknown names fall back to Invalid instead of throwing.
            if (Enum.TryParse(str, out PlaceCacheRequestTypes result))
                return result;

            return PlaceCacheRequestTypes.Invalid;
        }

        /// <summary>
        /// Ray casting: true when the point lies inside the polygon whose vertices are given in
        /// order; fewer than three vertices hold no point.
        /// </summary>
        public static bool IsPointInPolygon(double latitude, double longitude, IList<PlaceGeoCoordinatesDto> polygon)
        {
            var inside = false;
            if (polygon == null || polygon.Count < 3)
                return false;

            // j trails i by one vertex, starting at the last one. Each pass tests the edge from
            // polygon[j] to polygon[i], which includes the closing edge back to the first vertex.
            for (int i = 0, j = polygon.Count - 1; i < polygon.Count; j = i++)
            {
                var a = polygon[i];
                var b = polygon[j];
                // Only edges whose ends lie on opposite sides of the point's latitude count, which
                // also keeps the division from seeing equal latitudes. A counting edge toggles the
                // result when its crossing lies at a greater longitude than the point. Example:
                // corners (0,0),(0,10),(10,10),(10,0) and point (5,5). Two edges straddle latitude
                // 5; the crossing at longitude 0 fails 5<0, while the crossing at 10 passes, so a
                // single toggle gives true.
                if ((a.Latitude > latitude) != (b.Latitude > latitude)
                    && longitude < (b.Longitude - a.Longitude) * (latitude - a.Latitude) / (b.Latitude - a.Latitude) + a.Longitude)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}
