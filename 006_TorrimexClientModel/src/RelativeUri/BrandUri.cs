/*
 * Holds relative route strings for the brand service: ServiceName is the base segment, each other
 * member names an action, and GetBrand and DeleteBrand append the brand's Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class BrandUri
    {
        public static string ServiceName => "Api/Brands";

        public static string GetBrands => "GetFilteredBrands";

        public static string CreateBrand => "CreateBrand";

        public static string UpdateBrand => "UpdateBrand";

        public static string BulkUpsert => "BulkUpsert";

        public static string GetBrand(Guid id) => $"GetBrand/{id}";

        public static string DeleteBrand(Guid id) => $"DeleteBrand/{id}";
    }
}
