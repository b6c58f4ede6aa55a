/*
 * Holds relative route strings for the merchandise department service: ServiceName is the base
 * segment, fixed members name the list, create, update and bulk upsert actions, and the get and
 * delete methods append the department's Guid as a path segment.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class MerchandiseDepartmentUri
    {
        public static string ServiceName => "Api/MerchandiseDepartments";

        public static string GetMerchandiseDepartments => "GetFilteredMerchandiseDepartments";

        public static string CreateMerchandiseDepartment => "CreateMerchandiseDepartment";

        public static string UpdateMerchandiseDepartment => "UpdateMerchandiseDepartment";

        public static string BulkUpsert => "BulkUpsert";

        public static string GetMerchandiseDepartment(Guid id) => $"GetMerchandiseDepartment/{id}";

        public static string DeleteMerchandiseDepartment(Guid id) => $"DeleteMerchandiseDepartment/{id}";
    }
}
