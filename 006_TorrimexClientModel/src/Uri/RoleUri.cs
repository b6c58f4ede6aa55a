/*
 * Route segments for roles, with Guid-suffixed routes for fetching or deleting one role.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class RoleUri
    {
        #region Fields

        public static string ServiceName => @"Api/Roles";

        /// <summary>
        /// The list segment is GetFilteredRoles.
        /// </summary>
        public static string GetRoles => "GetFilteredRoles";
        public static string CreateRole => "CreateRole";
        public static string UpdateRole => "UpdateRole";
        /// <summary>
        /// Takes no id, unlike GetRole.
        /// </summary>
        public static string GetLoggedInUserRole => "GetLoggedInUserRole";

        public static string GetRole(Guid id) => $"GetRole/{id}";
        public static string DeleteRole(Guid id) => $"DeleteRole/{id}";

        #endregion
    }
}
