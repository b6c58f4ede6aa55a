/*
 * Adds agent login state to the base connectivity service: heartbeats are scheduled and raised
 * only while an agent is logged in, while offline checks go on regardless.
 */
using Torrimex.Client.Contract.Service;
using Melvetor.Squid.Contract.Configs;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Services;
using System.Threading;

namespace Torrimex.Client.Service
{
    public class TorrimexOnlineConnectivityService : OnlineConnectivityService, ITorrimexOnlineConnectivityService
    {
        private bool _isAgentLoggedIn;

        public TorrimexOnlineConnectivityService(IOnlineConnectivityServiceConfig config, ILogOuttputer logOuttputer) : base(config, logOuttputer) { }

        public void OnAgentLoginStatusChange(bool loggedIn)
        {
            _isAgentLoggedIn = loggedIn;
            RestartSendHeartbeatTimer();
        }

        public override void RestartSendHeartbeatTimer()
        {
            if (_isAgentLoggedIn && _onlineCheckingAllowed)
            {
                // Arms the timer once, with no repeat period, for the configured heartbeat
                // interval.
                _heartbeatTimer.Change(_heartbeatInterval, Timeout.InfiniteTimeSpan);
            }

            // Runs even when no agent is logged in.
            if (!Online)
            {
                QueueCheckTask();
            }
        }

        protected override void SendHeartbeat()
        {
            // A tick arriving after logout raises nothing.
            if (_isAgentLoggedIn)
            {
                RaiseHeartbeatEvent();
            }
        }
    }
}
