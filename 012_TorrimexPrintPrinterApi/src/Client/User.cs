using System.Security.Principal;

namespace Torrimex.Print.PrinterApi.Client
{
    /// <summary>
    /// Shared user logged on to the device
    /// </summary>
    public sealed class User
    {
        /// <summary>
        /// Nested holder so that the single instance is created lazily on first use, and
        /// thread-safely, through the type initializer.
        /// </summary>
        private class NestedUser
        {
            // Explicit static constructor to tell C# compiler
            // not to mark type as beforefieldinit
            static NestedUser() { }

            internal static readonly User instance = new User();
        }

        public static User Instance { get { return NestedUser.instance; } }

        public string UserName { get; set; }
    }
}
