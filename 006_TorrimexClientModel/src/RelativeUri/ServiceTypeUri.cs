/*
 * Route strings for service type calls: three fixed segments for list, create and update, and
 * GetDetail and Delete, which append the type's Guid, for example "DeleteServiceType/" followed by
 * the hyphenated Guid.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ServiceTypeUri
    {
        public static string ServiceName { get { return "Api/ServiceTypes"; } }

        public static string GetServiceTypes { get { return "GetFilteredServiceTypes"; } }
        public static string CreateServiceType { get { return "CreateServiceType"; } }
        public static string UpdateServiceType { get { return "UpdateServiceType"; } }

        public static string GetDetail(Guid id)
        {
            return $"GetServiceType/{id}";
        }

        public static string Delete(Guid id)
        {
            return $"DeleteServiceType/{id}";
        }
    }
}
