using System.Collections.Generic;
using Torrimex.Client.Model.Enums;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Default settings of the portal status service.
    /// </summary>
    public class DefaultPortalStatusServiceConfig : IPortalStatusServiceConfig
    {
        /// <summary>
        /// How long a change waits for more changes before the status is sent.
        /// </summary>
        public int TimeDelayBeforeUpdateMs { get; set; } = 10000;

        /// <summary>
        /// The longest a change waits before the status is sent.
        /// </summary>
        public int MaxTimeToWaitBeforeUpdatingMs { get; set; } = 60000;

        /// <summary>
        /// Whether sensor changes are sent.
        /// </summary>
        public bool SendSensorStatusChange { get; set; }

        /// <summary>
        /// Whether actuator changes are sent.
        /// </summary>
        public bool SendActuatorStatusChange { get; set; }

        /// <summary>
        /// The device statuses that count as online.
        /// </summary>
        public List<PortalDeviceOperationStatus> OnlineOperationDeviceStatuses { get; set; } = new List<PortalDeviceOperationStatus>
        {
            PortalDeviceOperationStatus.Idle,
            PortalDeviceOperationStatus.PartiallyOperating,
            PortalDeviceOperationStatus.FullyOperating
        };
    }
}
