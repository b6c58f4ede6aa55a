/*
 * Route strings for size calls: fixed segments for list, create, update and bulk upsert, and two
 * methods that place one size's Guid after "GetSize/" or "DeleteSize/" in default hyphenated form.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class SizeUri
    {
        public static string ServiceName { get { return "Api/Sizes"; } }

        public static string GetSizes { get { return "GetFilteredSizes"; } }
        public static string CreateSize { get { return "CreateSize"; } }
        public static string UpdateSize { get { return "UpdateSize"; } }
        public static string BulkUpsert { get { return "BulkUpsert"; } }

        public static string GetSize(Guid id)
        {
            return $"GetSize/{id}";
        }

        public static string DeleteSize(Guid id)
        {
            return $"DeleteSize/{id}";
        }
    }
}
