/*
 * Extends a portal summary with the portal's devices and a set of integer timing and threshold
 * settings.
 */
using System.Collections.Generic;

namespace Torrimex.Client.Model.Dto.Portals
{
    /// <summary>
    /// A portal with its devices and its timing settings.
    /// </summary>
    public class PortalDetailDto : PortalSummaryDto
    {
        /// <summary>
        /// The device list starts empty, so devices can be added without creating the list first.
        /// </summary>
        public PortalDetailDto()
        {
            PortalDevices = new List<DeviceSummaryDto>();
        }

        public IList<DeviceSummaryDto> PortalDevices { get; set; }
        public int ReaderConnectBackoffDelay { get; set; }
        public int OnlineTestPingDelay { get; set; }
        public int OnlineThreshold { get; set; }
        public int OfflineThreshold { get; set; }
        public int CacheFlushAmount { get; set; }
        public int CacheFlushInterval { get; set; }
        public int HeartBeatDuration { get; set; }
        public int HeartBeatMissedThreshold { get; set; }
    }
}
