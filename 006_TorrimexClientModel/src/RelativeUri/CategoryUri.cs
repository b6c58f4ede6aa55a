/*
 * Holds relative route strings for the category service: ServiceName is the base segment, fixed
 * members name the list, create, update and bulk upsert actions, and the get and delete methods
 * append a Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class CategoryUri
    {
        public static string ServiceName => "Api/Categories";

        public static string GetCategories => "GetFilteredCategories";

        public static string CreateCategory => "CreateCategory";

        public static string UpdateCategory => "UpdateCategory";

        public static string BulkUpsert => "BulkUpsert";

        public static string GetCategory(Guid id) => $"GetCategory/{id}";

        public static string DeleteCategory(Guid id) => $"DeleteCategory/{id}";
    }
}
