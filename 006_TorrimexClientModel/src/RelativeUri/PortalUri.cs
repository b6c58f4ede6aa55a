namespace Torrimex.Client.Model.RelativeUri
{
    /// <summary>
    /// Routes of the portal service that portal agents post their read clusters to.
    /// </summary>
    public static class PortalUri
    {
        public static string ServiceName => "Api/Portals";

        public static string ProcessCluster => "ProcessCluster";
    }
}
