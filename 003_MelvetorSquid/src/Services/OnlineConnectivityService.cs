using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Contract.Configs;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Logging.Contract;

namespace Melvetor.Squid.Services
{
    /// <summary>
    /// Tells whether the configured URL answers. It checks at once on creation, then every
    /// OnlineCheckIntervalMs while online and every OfflineCheckIntervalMs while offline; any HTTP
    /// reply counts as online. With debounce on, going offline takes OfflineDebounceLimit failed
    /// checks in a row, made at the offline interval. A heartbeat event is raised every
    /// HeartbeatIntervalMs while online.
    /// </summary>
    public class OnlineConnectivityService : IOnlineConnectivityService
    {
        protected readonly IOnlineConnectivityServiceConfig _config;
        protected readonly ILogOuttputer _logger;

        /// <summary>
        /// False while checking is paused; the timers are then not re-armed.
        /// </summary>
        protected bool _onlineCheckingAllowed = true;
        /// <summary>
        /// One-shot heartbeat timer, re-armed by RestartSendHeartbeatTimer.
        /// </summary>
        protected Timer _heartbeatTimer;
        protected TimeSpan _heartbeatInterval;

        private readonly Timer _checkTimer;
        private readonly HttpClient _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private readonly SemaphoreSlim _checkLock = new SemaphoreSlim(1, 1);
        private bool _forcedOffline;
        private int _failedChecks;
        private bool _disposed;

        public event EventHandler OnSystemOnline;
        public event EventHandler OnSystemOffline;
        public event EventHandler OnSendHeartBeat;

        /// <summary>
        /// The last known status; starts offline until the first check answers.
        /// </summary>
        public bool Online { get; protected set; }

        public OnlineConnectivityService(IOnlineConnectivityServiceConfig config, ILogOuttputer logOuttputer)
        {
            _config = config;
            _logger = logOuttputer;
            _heartbeatInterval = TimeSpan.FromMilliseconds(config.HeartbeatIntervalMs);
            _heartbeatTimer = new Timer(state => OnHeartbeatTimer());
            _checkTimer = new Timer(state => _ = CheckOnlineNowAsync());
            _heartbeatTimer.Change(_heartbeatInterval, Timeout.InfiniteTimeSpan);
            QueueCheckTask();
        }

        /// <summary>
        /// The cached status: online and not forced offline.
        /// </summary>
        public bool IsDeviceOnline()
        {
            return Online && !_forcedOffline;
        }

        /// <summary>
        /// Requests the URL now, updates the status (raising OnSystemOnline/OnSystemOffline on a
        /// change) and schedules the next check. Checks do not overlap.
        /// </summary>
        public async Task<bool> CheckOnlineNowAsync()
        {
            if (_forcedOffline || _disposed)
            {
                return false;
            }

            await _checkLock.WaitAsync().ConfigureAwait(false);
            try
            {
                var answered = await RequestUrlAsync().ConfigureAwait(false);
                if (answered)
                {
                    _failedChecks = 0;
                    SetOnline(true);
                }
                else if (Online && _config.DebounceOfflineDetection && ++_failedChecks < _config.OfflineDebounceLimit)
                {
                    _logger?.LogMessage($"OnlineConnectivityService: '{_config.Url}' did not answer ({_failedChecks} of {_config.OfflineDebounceLimit})", ErrorLevel.Debug);
                }
                else
                {
                    _failedChecks = 0;
                    SetOnline(false);
                }

                ScheduleCheck(Online && _failedChecks == 0 ? _config.OnlineCheckIntervalMs : _config.OfflineCheckIntervalMs);
                return Online;
            }
            finally
            {
                _checkLock.Release();
            }
        }

        /// <summary>
        /// Checks now, on the timer's thread.
        /// </summary>
        public void QueueOnlineCheck()
        {
            QueueCheckTask();
        }

        public bool IsForcedOffline()
        {
            return _forcedOffline;
        }

        /// <summary>
        /// Goes offline (raising OnSystemOffline if online) and stays so until TakeOnline.
        /// </summary>
        public void TakeOffline()
        {
            _forcedOffline = true;
            _checkTimer.Change(Timeout.Infinite, Timeout.Infinite);
            SetOnline(false);
        }

        /// <summary>
        /// Ends a forced offline and checks at once.
        /// </summary>
        public void TakeOnline()
        {
            _forcedOffline = false;
            QueueCheckTask();
        }

        /// <summary>
        /// Stops the checks and heartbeats until ResumeOnlineChecking.
        /// </summary>
        public void PauseOnlineChecking()
        {
            _onlineCheckingAllowed = false;
            _checkTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _heartbeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Restarts the checks (one at once) and the heartbeat.
        /// </summary>
        public void ResumeOnlineChecking()
        {
            _onlineCheckingAllowed = true;
            QueueCheckTask();
            RestartSendHeartbeatTimer();
        }

        public void SetHeartbeatInterval(int ms)
        {
            _heartbeatInterval = TimeSpan.FromMilliseconds(ms);
            RestartSendHeartbeatTimer();
        }

        /// <summary>
        /// Arms the heartbeat timer for one interval from now, unless checking is paused.
        /// </summary>
        public virtual void RestartSendHeartbeatTimer()
        {
            if (_onlineCheckingAllowed)
            {
                _heartbeatTimer.Change(_heartbeatInterval, Timeout.InfiniteTimeSpan);
            }
        }

        /// <summary>
        /// Arms the check timer to fire now, unless checking is paused or forced offline.
        /// </summary>
        protected void QueueCheckTask()
        {
            ScheduleCheck(0);
        }

        /// <summary>
        /// Raises the heartbeat while online.
        /// </summary>
        protected virtual void SendHeartbeat()
        {
            if (IsDeviceOnline())
            {
                RaiseHeartbeatEvent();
            }
        }

        protected void RaiseHeartbeatEvent()
        {
            OnSendHeartBeat?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            _disposed = true;
            _onlineCheckingAllowed = false;
            _checkTimer.Dispose();
            _heartbeatTimer.Dispose();
            _httpClient.Dispose();
        }

        private void OnHeartbeatTimer()
        {
            try
            {
                SendHeartbeat();
            }
            catch (Exception e)
            {
                _logger?.LogMessage("OnlineConnectivityService: heartbeat handler failed", ErrorLevel.Warning, e);
            }

            RestartSendHeartbeatTimer();
        }

        private void ScheduleCheck(int dueMs)
        {
            if (_onlineCheckingAllowed && !_forcedOffline && !_disposed)
            {
                _checkTimer.Change(dueMs, Timeout.Infinite);
            }
        }

        private async Task<bool> RequestUrlAsync()
        {
            try
            {
                using (await _httpClient.GetAsync(_config.Url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger?.LogMessage($"OnlineConnectivityService: '{_config.Url}' did not answer: {e.Message}", ErrorLevel.Debug);
                return false;
            }
        }

        private void SetOnline(bool online)
        {
            if (Online == online)
            {
                return;
            }

            Online = online;
            _logger?.LogMessage($"OnlineConnectivityService: now {(online ? "online" : "offline")} ('{_config.Url}')", ErrorLevel.Info);
            (online ? OnSystemOnline : OnSystemOffline)?.Invoke(this, EventArgs.Empty);
        }
    }
}
