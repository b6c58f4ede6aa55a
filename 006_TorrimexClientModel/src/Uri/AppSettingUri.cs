/*
 * Route strings for app setting profiles: fixed segments for list, create and update, and methods
 * that put a profile id, user id, application type or template id into the path.
 */
using Torrimex.Client.Model.Enums;
using System;

namespace Torrimex.Client.Model.Uri
{
    public static class AppSettingUri
    {
        public static string ServiceName { get { return "Api/appsettingprofile"; } }

        /// <summary>
        /// Shares the getprofilesforuser prefix with GetAppSettingProfilesForUser and adds the
        /// application type, written by enum name, as a third segment.
        /// </summary>
        public static string GetAppSettingForUser(Guid userId, ApplicationTypeEnum applicationType)
        {
            return $"getprofilesforuser/{userId}/{applicationType.ToString()}";
        }
        public static string GetAppSettingProfiles { get { return "getfilteredprofiles"; } }
        public static string CreateAppSettingProfile { get { return "createprofile"; } }
        public static string UpdateAppSettingProfile { get { return "updateprofile"; } }
        public static string DeleteAppSettingProfile(Guid id)
        {
            return $"deleteprofile/{id}";
        }
        public static string GetAppSettingProfileById(Guid id)
        {
            return $"getprofile/{id}";
        }
        public static string GetAppSettingProfilesForUser(Guid userId)
        {
            return $"getprofilesforuser/{userId}";
        }
        /// <summary>
        /// A null or empty Guid drops the id segment, so only the application type is sent; any
        /// other Guid is appended after it as "getappsettingtemplate/{type}/{guid}".
        /// </summary>
        public static string GetAppSettingTemplate(ApplicationTypeEnum appType, Guid? id)
        {
            if (id == null || id == Guid.Empty)
                return $"getappsettingtemplate/{appType}";

            return $"getappsettingtemplate/{appType}/{id}";
        }
    }
}
