/*
 * Route strings for customer calls: list, update and create are fixed segments, while GetCustomer
 * and DeleteCustomer append one customer's Guid in its default hyphenated form.
 */
using System;

namespace Torrimex.Client.Model.Uri
{
    public static class CustomerUri
    {
        public static string ServiceName { get { return "Api/Customers"; } }

        public static string GetCustomers { get { return "GetFilteredCustomers"; } }
        public static string UpdateCustomer { get { return "UpdateCustomer"; } }
        public static string CreateCustomer { get { return "CreateCustomer"; } }

        public static string GetCustomer(Guid id)
        {
            return $"GetCustomer/{id}";
        }
        public static string DeleteCustomer(Guid id)
        {
            return $"DeleteCustomer/{id}";
        }
    }
}
