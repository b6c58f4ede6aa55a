/*
 * Keeps an in-memory status tree for one portal, made of the portal, its devices, and each
 * device's antennas, sensors and actuators, updates it from hardware state changes, and pushes it
 * to the portal repository and to PortalStatusUpdatedEvent subscribers. InitialiseDashboard must
 * run first: it builds the tree and a device-detail lookup, and every Update method returns false
 * until a tree exists. Each accepted change recomputes the portal-level status and calls
 * SendPortalStatus, which does not send at once but arms two timers: a restartable delay timer and
 * a max-wait timer that bounds how long a burst of changes can hold the send back. Connectivity
 * events flip a shared online flag that gates the repository push and makes recomputation report
 * NotConnected while offline.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torrimex.Client.Contract.Config;
using Torrimex.Client.Contract.Repo;
using Torrimex.Client.Contract.Service;
using Torrimex.Client.EventArgs;
using Torrimex.Client.Model.Dto.Agent;
using Torrimex.Client.Model.Dto.Portals;
using Torrimex.Client.Model.Enums;
using Torrimex.Client.Model.Utilities;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Hardware.Enum;
using Melvetor.Squid.Lite.Extensions;
using Melvetor.Squid.Logging.Contract;

namespace Torrimex.Client.Service
{
    public class PortalStatusService : IPortalStatusService
    {
        public event EventHandler<PortalStatusUpdatedEventArgs> PortalStatusUpdatedEvent;

        /// <summary>
        /// Root of the status tree that is sent and raised in events; null until
        /// InitialiseDashboard succeeds, and kept as it was when InitialiseDashboard is later
        /// called with null.
        /// </summary>
        private PortalStatusDto _portalStatusDto;
        private PortalDetailedDetailDto _portalDetailDto;
        /// <summary>
        /// Device details keyed by device id, filled by InitialiseDashboard and read to find
        /// whether an antenna is enabled when its device is in error.
        /// </summary>
        private ConcurrentDictionary<Guid, DeviceDetailDto> _deviceDetails;

        private IPortalRepo _portalRepo;
        private IAgentRepo _agentRepo;
        private ILogService _logService;
        /// <summary>
        /// One-shot timer that queues an initial status 30 s after initialisation, but only if
        /// nothing has been queued in the meantime.
        /// </summary>
        private System.Threading.Timer _startTimer;

        private readonly IPortalStatusServiceConfig _config;
        private readonly ITorrimexOnlineConnectivityService _onlineConnectivityService;

        /// <summary>
        /// Delay timer restarted on every queued send, so it fires only after the configured quiet
        /// period has passed with no further changes.
        /// </summary>
        private System.Threading.Timer _delaySendTimer;
        /// <summary>
        /// True while the max-wait timer is armed; StartMaxWaitTimer and StopMaxWaitTimer read and
        /// change it under _maxWaitSendTimerLock, so a burst arms that timer only once.
        /// </summary>
        private bool _maxWaitTimerRunning;
        /// <summary>
        /// Caps the total wait of a burst: it is armed at the first queued send and is not pushed
        /// back by later ones.
        /// </summary>
        private System.Threading.Timer _maxWaitSendTimer;
        private object _maxWaitSendTimerLock = new object();

        /// <summary>
        /// Seeded from the connectivity service in the constructor and then kept up to date by its
        /// online and offline events.
        /// </summary>
        private bool _systemOnline;

        private bool _statusWaitingToBeSent;
        /// <summary>
        /// Set by SendPortalStatus and cleared when PortalStatusUpdatedEvent is raised, so
        /// subscribers get one notification per round even when the repository push is skipped.
        /// </summary>
        private bool _statusWaitingToBeNotified;

        /// <summary>
        /// Set as soon as any status is queued; OnSendStartStatus checks it so the start timer only
        /// sends when no update came first.
        /// </summary>
        private bool _firstStatusSent;

        #region Lifecycle

        public PortalStatusService(
            IPortalStatusServiceConfig config,
            ITorrimexOnlineConnectivityService onlineConnectivityService,
            IPortalRepo portalRepo,
            IAgentRepo agentRepo,
            ILogService logService)
        {
            _portalRepo = portalRepo;
            _agentRepo = agentRepo;
            _config = config;
            _onlineConnectivityService = onlineConnectivityService;
            _logService = logService;

            _onlineConnectivityService.OnSystemOnline += ConnectivityService_OnSystemOnline;
            _onlineConnectivityService.OnSystemOffline += ConnectivityService_OnSystemOffline;
            // The events only report later changes, so the current state is read once here.
            _systemOnline = _onlineConnectivityService.IsDeviceOnline();

            _deviceDetails = new ConcurrentDictionary<Guid, DeviceDetailDto>();

            //init timing timers
            _delaySendTimer = new System.Threading.Timer(OnDelaySendTimeout);
            // Timers created without a due time stay idle until KickDelayTimer or
            // StartMaxWaitTimer calls Change on them.
            _maxWaitSendTimer = new System.Threading.Timer(OnMaxWaitSendTimeout);
        }

        #endregion

        #region Public Methods

        public PortalStatusDto GetPortalStatus()
        {
            return _portalStatusDto;
        }

        public bool InitialiseDashboard(PortalDetailedDetailDto portalDetailDto)
        {
            var ok = true;

            _portalDetailDto = portalDetailDto;

            // Cleared before the null check, so a null argument empties the lookup but leaves the
            // previous status tree in place.
            _deviceDetails.Clear();

            if (_portalDetailDto == null)
            {
                return false;
            }

            _portalStatusDto = new PortalStatusDto();
            _portalStatusDto.Name = _portalDetailDto.Name;
            _portalStatusDto.PortalId = _portalDetailDto.Id;
            // While online the portal starts as Error, because every device begins NotConnected;
            // while offline it starts as NotConnected.
            _portalStatusDto.Status = _systemOnline
                ? PortalOperationStatus.Error
                : PortalOperationStatus.NotConnected;
            _portalStatusDto.TimeStamp = DateTime.UtcNow;

            foreach (var devDetail in _portalDetailDto.PortalDevices)
            {
                var devStatus = new PortalDeviceStatusDto();
                devStatus.DeviceId = devDetail.Id;
                devStatus.Name = devDetail.Name;
                devStatus.Status = PortalDeviceOperationStatus.NotConnected;

                // A failure part-way through a device is logged and makes the method return false,
                // but the partly filled device status is still added to the tree below.
                try
                {
                    _deviceDetails.TryAdd(devDetail.Id, devDetail);

                    foreach (var antenna in devDetail.Antennas)
                    {
                        var antStatus = new PortalAntennaStatusDto();
                        antStatus.Name = antenna.Name;
                        antStatus.AntennaId = antenna.Id;
                        antStatus.Status = PortalAntennaOperationStatus.NotConnected;

                        devStatus.AntennaStatuses.Add(antStatus);
                    }

                    foreach (var sensor in devDetail.Sensors)
                    {
                        var sensStatus = new PortalSensorStatusDto();
                        sensStatus.Name = sensor.Name;
                        sensStatus.SensorId = sensor.Id;
                        sensStatus.Status = GpioStatus.Unknown;

                        devStatus.SensorStatuses.Add(sensStatus);
                    }

                    foreach (var act in devDetail.Actuators)
                    {
                        var actStatus = new PortalActuatorStatusDto();
                        actStatus.Name = act.Name;
                        actStatus.ActuatorId = act.Id;
                        actStatus.Status = GpioStatus.Unknown;

                        devStatus.ActuatorStatuses.Add(actStatus);
                    }
                }
                catch (Exception e)
                {
                    _logService.LogMessage(
                        $"Error Initialising Portal Status Dashboard Service for device: {devDetail.Name}",
                        ErrorLevel.Error, e);
                    ok = false;
                }

                _portalStatusDto.DeviceStatuses.Add(devStatus);
            }

            // Only a fully built tree resets the first-send flag and schedules the start status
            // after 30000 ms; a failed initialisation schedules no start timer.
            if (ok)
            {
                _firstStatusSent = false;
                _startTimer = new Timer(OnSendStartStatus, null, 30000, Timeout.Infinite);
            }

            return ok;
        }

        /// <summary>
        /// Returns false when there is no tree, the device id is unknown, or the mapped status
        /// equals the stored one; otherwise adjusts the child statuses, recomputes the portal
        /// status and queues a send.
        /// </summary>
        public bool UpdateDeviceStatus(Guid deviceId, Melvetor.Squid.Hardware.Enum.DeviceState newState)
        {
            if (_portalStatusDto == null)
            {
                return false;
            }

            var devStat =
                _portalStatusDto.DeviceStatuses.Where(r => r.DeviceId == deviceId).FirstOrDefault();

            // devDto is null for an id missing from the lookup; the null-conditional accesses
            // below then treat every antenna of that device as not enabled.
            _deviceDetails.TryGetValue(deviceId, out var devDto);

            var newStatus = newState.ToPortalDeviceOperationStatus();

            // The stored status can differ from the mapped one, because TryingToConnect is stored
            // as Error or TryingToConnect below, so a repeated TryingToConnect state may still
            // pass this check.
            if (devStat != null && devStat.Status != newStatus)
            {
                devStat.Status = newStatus;

                // When the device is back to Ok, antennas that were waiting on the device
                // connection drop to Idle.
                if (newStatus == PortalDeviceOperationStatus.Ok)
                {
                    foreach (var antStatus in devStat.AntennaStatuses)
                    {
                        if (antStatus.Status == PortalAntennaOperationStatus.TryingToConnect)
                        {
                            antStatus.Status = PortalAntennaOperationStatus.Idle;
                        }
                    }
                }
                else if (newStatus == PortalDeviceOperationStatus.TryingToConnect ||
                         newStatus == PortalDeviceOperationStatus.Error)
                {
                    // TryingToConnect and Error are both stored as Error first; the antenna loop
                    // may then lower the device to TryingToConnect.
                    devStat.Status = PortalDeviceOperationStatus.Error;

                    foreach (var antStatus in devStat.AntennaStatuses)
                    {
                        // devDto comes from the lookup filled at initialisation. devDto is null
                        // after InitialiseDashboard(null) cleared the lookup while the old status
                        // was kept.
                        var antDto = devDto?.Antennas.Where(a => a.Id == antStatus.AntennaId).FirstOrDefault();
                        // Example: an enabled antenna at Idle becomes TryingToConnect here, so the
                        // next check skips it and the device stays Error; an enabled antenna at
                        // NotConnected is left unchanged and the next check sets the device to
                        // TryingToConnect. Disabled antennas change nothing.
                        if (antStatus.Status == PortalAntennaOperationStatus.Idle ||
                            antStatus.Status == PortalAntennaOperationStatus.Unknown)
                        {
                            //We have error at the moment, so make sure antennas have the right enabled status
                            if (antDto?.IsEnabled == true)
                            {
                                antStatus.Status = PortalAntennaOperationStatus.TryingToConnect;
                            }
                        }

                        if (antStatus.Status != PortalAntennaOperationStatus.TryingToConnect &&
                            antDto?.IsEnabled == true)
                        {
                            //We are trying to connect - keep device operation as trying to connect
                            devStat.Status = PortalDeviceOperationStatus.TryingToConnect;
                        }
                    }
                }
                else
                {
                    // Any other device status makes its antenna, sensor and actuator readings
                    // meaningless, so each of them is reset to Unknown.
                    foreach (var antStatus in devStat.AntennaStatuses)
                    {
                        antStatus.Status = PortalAntennaOperationStatus.Unknown;
                    }
                    foreach (var sensStatus in devStat.SensorStatuses)
                    {
                        sensStatus.Status = GpioStatus.Unknown;
                    }
                    foreach (var actStatus in devStat.ActuatorStatuses)
                    {
                        actStatus.Status = GpioStatus.Unknown;
                    }
                }

                UpdatePortalOperationalStatus();
                SendPortalStatus();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the first device that holds the antenna id; returns false when there is no tree,
        /// no such antenna, or no change. Every accepted antenna change is queued for sending.
        /// </summary>
        public bool UpdateAntennaStatus(Guid antennaId, AntennaState newState)
        {
            if (_portalStatusDto == null)
            {
                return false;
            }

            var devStat =
                _portalStatusDto.DeviceStatuses
                    .Where(r => r.AntennaStatuses.Select(a => a.AntennaId).Contains(antennaId)).FirstOrDefault();

            var antStat = devStat?.AntennaStatuses
                .Where(a => a.AntennaId == antennaId)
                .FirstOrDefault();

            var newStatus = newState.ToPortalAntennaOperationStatus();

            if (antStat != null && antStat.Status != newStatus)
            {
                antStat.Status = newStatus;
                UpdatePortalOperationalStatus();
                SendPortalStatus();
                return true;
            }

            return false;
        }

        public bool UpdateSensorStatus(Guid sensorId, GpioStatus newStatus)
        {
            if (_portalStatusDto == null)
            {
                return false;
            }

            var devStat =
                _portalStatusDto.DeviceStatuses
                    .Where(r => r.SensorStatuses.Select(a => a.SensorId).Contains(sensorId)).FirstOrDefault();

            var sensorStat = devStat?.SensorStatuses
                .Where(a => a.SensorId == sensorId)
                .FirstOrDefault();


            if (sensorStat != null && sensorStat.Status != newStatus)
            {
                sensorStat.Status = newStatus;
                UpdatePortalOperationalStatus();
                // The change is always stored and counted in the portal status; with this flag off
                // it only goes out with the next queued update.
                if (_config.SendSensorStatusChange)
                {
                    SendPortalStatus();
                }

                return true;
            }

            return false;
        }

        public bool UpdateActuatorStatus(Guid actuatorId, GpioStatus newStatus)
        {
            if (_portalStatusDto == null)
            {
                return false;
            }

            var devStat =
                _portalStatusDto.DeviceStatuses
                    .Where(r => r.ActuatorStatuses.Select(a => a.ActuatorId).Contains(actuatorId)).FirstOrDefault();

            var actuatorStat = devStat?.ActuatorStatuses
                .Where(a => a.ActuatorId == actuatorId)
                .FirstOrDefault();

            if (actuatorStat != null && actuatorStat.Status != newStatus)
            {
                actuatorStat.Status = newStatus;
                UpdatePortalOperationalStatus();
                // As with sensors, the flag only controls whether this change queues a send on its
                // own.
                if (_config.SendActuatorStatusChange)
                {
                    SendPortalStatus();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends an empty heartbeat DTO and returns the repository's result; any exception yields
        /// false, and only exceptions that are not connectivity exceptions are logged as warnings.
        /// </summary>
        public async Task<bool> SendHeartbeatAsync()
        {
            var heartBeat = new AgentHeartBeatDto();
            try
            {
                var result = await _agentRepo.SendHeartBeat(heartBeat);
                return result;
            }
            catch (Exception e)
            {
                if (!e.IsConnectivityException())
                {
                    _logService.LogMessage("Error sending portal heartbeat", ErrorLevel.Warning, e);
                }
            }

            return false;
        }

        public void SendPortalStatus()
        {
            if (_portalStatusDto == null)
            {
                return;
            }

            // The flag is set when a status is queued, not when it is delivered, which stops
            // OnSendStartStatus from queuing a second start status.
            if (!_firstStatusSent)
            {
                _firstStatusSent = true;
            }

            // The time stamp records when the change was queued, not when the delayed send
            // happens.
            _portalStatusDto.TimeStamp = DateTime.UtcNow;

            _statusWaitingToBeSent = true;
            _statusWaitingToBeNotified = true;

            //start timers to send status
            KickDelayTimer();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns NotConnected while offline; otherwise Ok unless a device status is outside the
        /// configured OnlineOperationDeviceStatuses, which gives Error and stops the scan. With no
        /// devices the result is Ok; with an empty configured list any device gives Error.
        /// </summary>
        private void UpdatePortalOperationalStatus()
        {
            if (_portalStatusDto == null)
            {
                return;
            }

            if (!_systemOnline)
            {
                _portalStatusDto.Status = PortalOperationStatus.NotConnected;
                return;
            }

            _portalStatusDto.Status = PortalOperationStatus.Ok;

            foreach (var devStatus in _portalStatusDto.DeviceStatuses)
            {
                if (!_config.OnlineOperationDeviceStatuses.Contains(devStatus.Status))
                {
                    _portalStatusDto.Status = PortalOperationStatus.Error;
                    return;
                }

                // An Error device with an enabled antenna that is not TryingToConnect is changed
                // to TryingToConnect, altering the stored device status, and checked again.
                // Example: with Ok and Error allowed, an Error device with an enabled Idle antenna
                // passes the first check, becomes TryingToConnect here and makes the portal Error.
                if (devStatus.Status == PortalDeviceOperationStatus.Error)
                {
                    //what is the cause of the error?                      
                    _deviceDetails.TryGetValue(devStatus.DeviceId, out var devDto);

                    foreach (var antenna in devStatus.AntennaStatuses)
                    {
                        var antDto = devDto?.Antennas.Where(a => a.Id == antenna.AntennaId).FirstOrDefault();
                        if (antDto?.IsEnabled == true)
                        {
                            if (antenna.Status != PortalAntennaOperationStatus.TryingToConnect)
                            {
                                devStatus.Status = PortalDeviceOperationStatus.TryingToConnect;
                                if (!_config.OnlineOperationDeviceStatuses.Contains(devStatus.Status))
                                {
                                    _portalStatusDto.Status = PortalOperationStatus.Error;
                                    return;
                                }
                            }
                        }
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Only the flag changes here; the portal status is not recomputed or sent until the next
        /// update or online event.
        /// </summary>
        private void ConnectivityService_OnSystemOffline(object sender, System.EventArgs e)
        {
            _systemOnline = false;
        }

        private void ConnectivityService_OnSystemOnline(object sender, System.EventArgs e)
        {
            _systemOnline = true;
            //Maybe - this needs some devising - if we onlinly have one antenna connected - we still 
            //might want to go online - this bit will help the process!!
            UpdatePortalOperationalStatus();
            // Recomputing before queuing replaces a NotConnected status set while offline before
            // SendPortalStatusInternal checks it.
            SendPortalStatus();
        }

        /// <summary>
        /// Fires when a burst has lasted the full max wait; clearing the flag lets the next queued
        /// send arm it again. The delay timer stays pending and sends once more when the burst goes
        /// quiet.
        /// </summary>
        private async void OnMaxWaitSendTimeout(object state)
        {
            _maxWaitTimerRunning = false;

            await SendPortalStatusInternal();
        }

        private async void OnDelaySendTimeout(object state)
        {
            //delay timer ended without triggering max wait timer - stop max wait
            StopMaxWaitTimer();

            await SendPortalStatusInternal();
        }

        /// <summary>
        /// Runs once, 30 s after a successful InitialiseDashboard, so the repository gets a status
        /// even if no hardware change arrives.
        /// </summary>
        private void OnSendStartStatus(object state)
        {
            if (!_firstStatusSent)
            {
                SendPortalStatus();
            }
        }

        /// <summary>
        /// Example: with a 500 ms delay and a 2000 ms max wait, updates every 300 ms keep pushing
        /// the delay timer back, so the max-wait timer sends 2000 ms after the first update.
        /// </summary>
        private void KickDelayTimer()
        {
            _delaySendTimer.Change(_config.TimeDelayBeforeUpdateMs, Timeout.Infinite);
            StartMaxWaitTimer();
        }

        private void StartMaxWaitTimer()
        {
            // The lock keeps the check and the arming together, so concurrent callers cannot both
            // restart the max-wait timer and push its deadline back.
            lock (_maxWaitSendTimerLock)
            {
                if (!_maxWaitTimerRunning)
                {
                    _maxWaitTimerRunning = true;
                    _maxWaitSendTimer.Change(_config.MaxTimeToWaitBeforeUpdatingMs,
                        Timeout.Infinite);
                }
            }
        }

        private void StopMaxWaitTimer()
        {
            lock (_maxWaitSendTimerLock)
            {
                if (_maxWaitTimerRunning)
                {
                    _maxWaitSendTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    _maxWaitTimerRunning = false;
                }
            }
        }

        /// <summary>
        /// The repository push needs the system online, a status tree and an authenticated
        /// repository; when any is missing the push is skipped, but subscribers are still notified
        /// below.
        /// </summary>
        private async Task SendPortalStatusInternal()
        {
            if(_systemOnline &&
               _portalStatusDto != null &&
               _portalRepo.IsAuthenticated)
            {
                //SendPortalStatus() was called while the system was offline
                //infer that _portalStatusDto had been updated with a new timestamp since.
                //Consider it a dirty rejection and try again.
                if(_portalStatusDto.Status == PortalOperationStatus.NotConnected)
                {
                    // Re-arming the timers retries after the delay; returning here also skips the
                    // subscriber notification for this round.
                    KickDelayTimer();
                    return;
                }

                try
                {
                    _logService.LogMessage($"Sending portal status => {_portalStatusDto}");
                    // Cleared before the await; the catch sets it back when the push fails.
                    _statusWaitingToBeSent = false;
                    await _portalRepo.UpdatePortalStatus(_portalStatusDto);
                }
                catch (Exception e)
                {
                    if (!e.IsConnectivityException())
                    {
                        _logService.LogMessage("Error sending portal status", ErrorLevel.Warning, e);
                    }

                    _statusWaitingToBeSent = true;//set this flag true again so that we repush the status when the system is online

                    // A failed push is retried through the same delay and max-wait timers.
                    KickDelayTimer();
                }
            }

            if (_statusWaitingToBeNotified)
            {
                // Cleared before raising, so each round gives one notification; an exception from
                // a handler is swallowed and does not set the flag back.
                _statusWaitingToBeNotified = false;
                try
                {
                    PortalStatusUpdatedEvent?.Invoke(this, new PortalStatusUpdatedEventArgs(_portalStatusDto));
                }
                catch (Exception)
                {
                    //ignore UI event handler exceptions - the event was acted on - the handler had had a problem - 
                    //nothing we can do I think?
                }
            }
        }

        #endregion
    }
}
