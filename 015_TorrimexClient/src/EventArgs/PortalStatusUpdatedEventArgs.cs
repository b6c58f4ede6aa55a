using Torrimex.Client.Model.Dto.Portals;

namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Raised when the portal status has been sent to the server.
    /// </summary>
    public class PortalStatusUpdatedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The status that was sent.
        /// </summary>
        public PortalStatusDto PortalStatus { get; }

        public PortalStatusUpdatedEventArgs(PortalStatusDto portalStatus)
        {
            PortalStatus = portalStatus;
        }
    }
}
