/*
 * Route strings for style calls: list, create, update and bulk upsert are fixed segments, while
 * GetStyle and DeleteStyle build a per-style path from the style's Guid in default format.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class StyleUri
    {
        public static string ServiceName { get { return "Api/Styles"; } }

        public static string GetStyles { get { return "GetFilteredStyles"; } }
        public static string CreateStyle { get { return "CreateStyle"; } }
        public static string UpdateStyle { get { return "UpdateStyle"; } }
        public static string BulkUpsert { get { return "BulkUpsert"; } }

        public static string GetStyle(Guid id)
        {
            return $"GetStyle/{id}";
        }

        public static string DeleteStyle(Guid id)
        {
            return $"DeleteStyle/{id}";
        }
    }
}
