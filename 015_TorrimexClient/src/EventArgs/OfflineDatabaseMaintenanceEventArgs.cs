using System;

namespace Torrimex.Client.EventArgs
{
    /// <summary>
    /// Raised when a maintenance run of the offline database starts or completes.
    /// </summary>
    public class OfflineDatabaseMaintenanceEventArgs : System.EventArgs
    {
        /// <summary>
        /// When the event was raised.
        /// </summary>
        public DateTime StartDateTime { get; set; }
    }
}
