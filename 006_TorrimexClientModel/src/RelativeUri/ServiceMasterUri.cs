/*
 * Route strings for service master calls, with Guid-based paths for one record and a deleted-since
 * path keyed by a tick count.
 */
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class ServiceMasterUri
    {
        public static string ServiceName { get { return "Api/Services"; } }

        public static string GetServiceMasters { get { return "GetFilteredServices"; } }
        public static string CreateServiceMaster { get { return "CreateService"; } }
        public static string UpdateServiceMaster { get { return "UpdateService"; } }

        public static string GetDetail(Guid id)
        {
            return $"GetService/{id}";
        }

        public static string Delete(Guid id)
        {
            return $"DeleteService/{id}";
        }

        /// <summary>
        /// A missing value is sent as the literal segment "null"; otherwise the number is written
        /// plainly, so 42 gives "GetDeletedServices/42".
        /// </summary>
        public static string GetDeletedServices(long? ticks)
        {
            if (!ticks.HasValue)
                return "GetDeletedServices/null";

            return $"GetDeletedServices/{ticks}";
        }
    }
}
