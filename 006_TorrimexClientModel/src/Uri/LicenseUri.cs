/*
 * Route segments for module and agent license lookups; a single agent license can be fetched
 * either by Guid or by string key.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class LicenseUri
    {
        #region Fields

        public static string ServiceName => "Api/Licenses";

        public static string GetModuleLicenses => "GetFilteredModuleLicenses";

        public static string GetAgentLicenses => "GetFilteredAgentLicenses";

        public static string GetAgentLicense(Guid id) => $"GetAgentLicense/{id}";
        /// <summary>
        /// The string overload selects the ByKey route.
        /// </summary>
        public static string GetAgentLicense(string key) => $"GetAgentLicenseByKey/{key}";

        #endregion
    }
}
