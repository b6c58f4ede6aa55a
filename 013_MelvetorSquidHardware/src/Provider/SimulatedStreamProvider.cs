/*
 * Simulates a data stream by raising StreamDataReceivedEventHandler with the configured message at
 * a fixed interval. A one-shot timer is armed on start and armed again after each tick while
 * streaming, and stop disarms it. Start and stop both raise the connection event with the new
 * state.
 */
namespace Melvetor.Squid.Hardware.Provider
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using Melvetor.Squid.Hardware.Contract.Provider;
    using Melvetor.Squid.Hardware.EventArgs;
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class SimulatedStreamProvider : IDataStreamProvider
    {
        private bool _isStreaming = false;
        private ISimulatedStreamProviderConfig _config;
        private Timer _simMessageTimer;
        private int _simTimerInterval;

        public event EventHandler<StreamDataReceivedEventArgs> StreamDataReceivedEventHandler;
        public event EventHandler<StreamConnectionChangedEventArgs> StreamConnectionChangedEventHandler;

        public bool IsStreaming => _isStreaming;

        public SimulatedStreamProvider(ISimulatedStreamProviderConfig config)
        {
            _config = config;

            // A timer created with only a callback has no due time, so it does not fire until
            // StartStreamingAsync arms it.
            _simMessageTimer = new Timer(OnSimTimer);
            // The interval is read once here, so later changes to MessageIntervalMs have no effect
            // on this instance.
            _simTimerInterval = _config.MessageIntervalMs;
        }

        private void OnSimTimer(object state)
        {
            try
            {
                // The message is read on every tick, so a changed Message shows up in the next
                // event.
                var sim = new StreamDataReceivedEventArgs(_config.Message);
                StreamDataReceivedEventHandler?.Invoke(this, sim);
            }
            catch (Exception)
            {
            }
            // The timer is armed again only after the handlers return, so ticks never overlap; a
            // tick that is running when StopStreaming clears the flag does not arm it again.
            if (_isStreaming)
            {
                _simMessageTimer?.Change(_simTimerInterval, Timeout.Infinite);
            }
        }

        public Task<bool> StartStreamingAsync(bool autoReconnect)
        {
            _isStreaming = true;
            _simMessageTimer?.Change(_simTimerInterval, Timeout.Infinite);
            StreamConnectionChangedEventHandler?.Invoke(this, new StreamConnectionChangedEventArgs(_isStreaming));
            // Always completes with true.
            return Task.FromResult(_isStreaming);
        }

        public void StopStreaming()
        {
            // Disarms the timer before clearing the flag.
            _simMessageTimer?.Change(Timeout.Infinite, Timeout.Infinite);
            _isStreaming = false;
            StreamConnectionChangedEventHandler?.Invoke(this, new StreamConnectionChangedEventArgs(_isStreaming));
        }
    }
}
