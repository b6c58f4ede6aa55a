/*
 * Lowercase route segments for user groups, with Guid routes to delete or fetch one group and to
 * list the groups of a given user.
 */
#region

using System;

#endregion

namespace Torrimex.Client.Model.Uri
{
    public static class UserGroupUri
    {
        #region Fields

        public static string ServiceName => "api/usergroups";

        public static string GetUserGroups => "getfilteredusergroups";
        public static string CreateUserGroup => "createusergroup";
        public static string UpdateUserGroup => "updateusergroup";

        public static string DeleteUserGroup(Guid id) => $"deleteusergroup/{id}";

        public static string GetUserGroupById(Guid id) => $"getusergroup/{id}";

        /// <summary>
        /// Takes a user's Guid, not a group's.
        /// </summary>
        public static string GetUserGroupsForUser(Guid userId) => $"getgroupsforuser/{userId}";

        #endregion
    }
}
