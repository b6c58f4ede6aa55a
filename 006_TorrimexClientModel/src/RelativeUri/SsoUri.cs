/*
 * Holds the single sign-on route prefix and its one action segment.
 */
namespace Torrimex.Client.Model.RelativeUri
{
    public static class SsoUri
    {
        public static string ServiceName { get { return "SingleSignOn"; } }
        public static string Login { get { return "Login"; } }
    }
}
