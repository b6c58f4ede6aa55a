using System.Collections.Generic;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Controls when device status changes reach the portal server. Both delays are milliseconds;
    /// with delay 2000 and max 1000, the max is ignored.
    /// </summary>
    public interface IPortalStatusServiceConfig
    {
        /// <summary>
        /// The amount of time, in milliseconds, to wait after a device has changed
        /// its operation status before updating the portal server.
        /// </summary>
        int TimeDelayBeforeUpdateMs { get; }
        /// <summary>
        /// The maximum amount time, in milliseconds, to wait after a device has changed
        /// operation status before making a portal status server update.
        ///
        /// If this value is less than TimeDelayBeforeUpdateMs, then we will ignore it. 
        /// </summary>
        int MaxTimeToWaitBeforeUpdatingMs { get; }
        
        bool SendSensorStatusChange { get; }
        
        bool SendActuatorStatusChange { get; }

        List<PortalDeviceOperationStatus> OnlineOperationDeviceStatuses { get; }
    }
}
