/*
 * Route strings for supplier calls: list, create, update and bulk upsert are fixed segments, and
 * GetSupplier and DeleteSupplier append one supplier's Guid, giving paths like "GetSupplier/" plus
 * the hyphenated Guid.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class SupplierUri
    {
        public static string ServiceName { get { return "Api/Suppliers"; } }

        public static string GetSuppliers { get { return "GetFilteredSuppliers"; } }
        public static string CreateSupplier { get { return "CreateSupplier"; } }
        public static string UpdateSupplier { get { return "UpdateSupplier"; } }
        public static string BulkUpsert { get { return "BulkUpsert"; } }

        public static string GetSupplier(Guid id)
        {
            return $"GetSupplier/{id}";
        }

        public static string DeleteSupplier(Guid id)
        {
            return $"DeleteSupplier/{id}";
        }
    }
}
