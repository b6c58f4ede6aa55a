/*
 * Route strings for tag access policy calls: fixed segments for create, list, update and the two
 * access password actions, and methods that put a policy Guid, a SKU Guid or a scope into the
 * path.
 */
using Torrimex.Client.Model.Enums;
using System;

namespace Torrimex.Client.Model.RelativeUri
{
    public static class TagAccessUri
    {
        public static string ServiceName { get { return "Api/TagAccessPolicies"; } }

        public static string CreateTagAccessPolicy { get { return "CreateTagAccessPolicy"; } }
        public static string GetFilteredTagAccessPolicies { get { return "GetFilteredTagAccessPolicies"; } }
        public static string GetTagAccessPolicy(Guid id)
        {
            return $"GetTagAccessPolicy/{id}";
        }
        public static string UpdateTagAccessPolicy { get { return "UpdateTagAccessPolicy"; } }
        public static string AddAccessPassword { get { return "AddAccessPassword"; } }
        public static string SetActiveAccessPassword { get { return "SetActiveAccessPassword"; } }
        public static string DeleteTagAccessPolicy(Guid id)
        {
            return $"DeleteTagAccessPolicy/{id}";
        }
        /// <summary>
        /// The enum is written by member name, so a member named Global would give
        /// "GetTagAccessPolicyForScope/Global"; a value with no defined member prints as its
        /// number.
        /// </summary>
        public static string GetTagAccessPolicyForScope(TagAccessPolicyScope scope)
        {
            return $"GetTagAccessPolicyForScope/{scope}";
        }
        public static string GetTagAccessPolicyForSku(Guid id)
        {
            return $"GetTagAccessPolicyForSku/{id}";
        }
    }
}
