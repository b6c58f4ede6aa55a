/*
 * Groups the route strings for password policy calls: ServiceName is the prefix, and each other
 * property returns a fixed lowercase segment that takes no input.
 */
namespace Torrimex.Client.Model.RelativeUri
{
    public static class PasswordPolicyUri
    {
        public static string ServiceName { get { return "Api/passwordpolicy"; } }

        public static string GetPasswordPolicies { get { return "getfilteredpolicies"; } }
        public static string GetPasswordPolicy { get { return "getpolicy"; } }
        public static string UpdatePasswordPolicy { get { return "updatepolicy"; } }
        public static string CreatePasswordPolicy { get { return "createpolicy"; } }
    }
}
