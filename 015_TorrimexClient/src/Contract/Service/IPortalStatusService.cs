using System;
using System.Threading.Tasks;
using Torrimex.Client.Model.Dto.Portals;
using Torrimex.Client.EventArgs;
using Melvetor.Squid.Hardware.Enum;

namespace Torrimex.Client.Contract.Service
{
    /// <summary>
    /// Tracks the health of one portal's device, antennas, sensors and actuators and reports it to
    /// the Cloud.
    /// </summary>
    public interface IPortalStatusService
    {
        /// <summary>
        /// Raised when device, antenna or port status has been updated.
        /// </summary>
        event EventHandler<PortalStatusUpdatedEventArgs> PortalStatusUpdatedEvent;

        /// <summary>
        /// Initialises the special monitoring box with the device, antenna and port
        /// </summary>
        /// <param name="portalDetailDto"> Device, antenna and port information</param>
        /// <returns>
        /// Returns true if the device is healthy enough to run the monitoring box, 
        /// otherwise returns false (to be used as a ready status for monitoring the 
        /// device in the Portal Manager)
        /// </returns>
        bool InitialiseDashboard(PortalDetailedDetailDto portalDetailDto);

        /// <summary>
        /// Updates the status of the device based on new information
        /// </summary>
        /// <param name="deviceId">Device ID</param>
        /// <param name="newState">The new state of the device</param>
        /// <returns>Returns true if the status has been changed</returns>
        bool UpdateDeviceStatus(Guid deviceId, DeviceState newState);

        /// <summary>
        /// Updates the status of the antenna based on new information
        /// </summary>
        /// <param name="antennaId">Antenna ID</param>
        /// <param name="newState">The new state of the antenna</param>
        /// <returns>Returns true if the status has been changed</returns>
        bool UpdateAntennaStatus(Guid antennaId, AntennaState newState);

        /// <summary>
        /// Updates the status of the sensor on/ off
        /// </summary>
        /// <param name="sensorId">Sensor ID</param>
        /// <param name="newStatus">The new state of sensor</param>
        /// <returns>Returns true if the status has been changed</returns>
        bool UpdateSensorStatus(Guid sensorId, GpioStatus newStatus);

        /// <summary>
        /// Updates the status of the actuator (relay) on/ off
        /// </summary>
        /// <param name="actuatorId">Actuator ID</param>
        /// <param name="newStatus">The new state of actuator</param>
        /// <returns>Returns true if the status has been changed</returns>
        bool UpdateActuatorStatus(Guid actuatorId, GpioStatus newStatus);

        
        /// <summary>
        /// Sends the current status to the Cloud.
        /// </summary>
        /// <returns>Returns true if the heartbeat was sent and false if it failed (e.q. Not able to reach the remote service or no internet connection)</returns>
        Task<bool> SendHeartbeatAsync();

        /// <summary>
        /// Returns the current status of the monitored device, antenna and ports bundled in a portal status dto
        /// </summary>
        /// <returns>Portal Status Dto</returns>
        PortalStatusDto GetPortalStatus();
        /// <summary>
        /// Unlike SendHeartbeatAsync, this is synchronous and reports no result, so a failed send
        /// is not visible to the caller.
        /// </summary>
        void SendPortalStatus();
    }
}
