/*
 * Holds route strings for season calls: fixed segments for list, create, update and bulk upsert,
 * and two methods that append a season Guid in its default hyphenated form, as in
 * "GetSeason/{guid}".
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class SeasonUri
    {
        public static string ServiceName { get { return "Api/Seasons"; } }

        public static string GetSeasons { get { return "GetFilteredSeasons"; } }
        public static string CreateSeason { get { return "CreateSeason"; } }
        public static string UpdateSeason { get { return "UpdateSeason"; } }
        public static string BulkUpsert { get { return "BulkUpsert"; } }

        public static string GetSeason(Guid id)
        {
            return $"GetSeason/{id}";
        }

        public static string DeleteSeason(Guid id)
        {
            return $"DeleteSeason/{id}";
        }
    }
}
