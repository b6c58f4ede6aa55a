/*
 * Adapts a TcpListeningClient to IDataStreamProvider and forwards received messages and connection
 * changes as stream events. Start creates and subscribes to the client on first use and reports
 * whether it started. Stop unsubscribes, stops and drops the client, so the next start builds a
 * new one. Both forwarding handlers discard exceptions thrown by subscribers.
 */
namespace Melvetor.Squid.Hardware.Provider
{
    using Melvetor.Squid.Hardware.Config;
    using Melvetor.Squid.Hardware.Contract.Configs;
    using Melvetor.Squid.Hardware.Contract.Provider;
    using Melvetor.Squid.Hardware.EventArgs;
    using Melvetor.Squid.Net.Client.Tcp;
    using System;
    using System.Threading.Tasks;

    public class TcpNetworkStreamProvider : IDataStreamProvider
    {
        private TcpListeningClient _tcpClient;
        protected ITcpNetworkStreamProviderConfig _config;

        public event EventHandler<StreamDataReceivedEventArgs> StreamDataReceivedEventHandler;

        public event EventHandler<StreamConnectionChangedEventArgs> StreamConnectionChangedEventHandler;

        public bool IsStreaming { get; private set; } = false;

        public TcpNetworkStreamProvider(ITcpNetworkStreamProviderConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// Builds a config from an address and a port for callers without a config object.
        /// </summary>
        public TcpNetworkStreamProvider(string ip, int port)
        {
            _config = new TcpNetworkStreamProviderConfig(ip, port);
        }

        public Task<bool> StartStreamingAsync(bool autoReconnect)
        {
            if (_tcpClient is null)
            {
                _tcpClient = new TcpListeningClient(_config.IpAddress, _config.Port);
                // Unsubscribing first does nothing on a new client, but it ensures each handler is
                // attached only once.
                _tcpClient.OnDataReceived -= OnTcpDataReceived;
                _tcpClient.OnDataReceived += OnTcpDataReceived;
                _tcpClient.OnConnectionChanged -= OnConnectionChanged;
                _tcpClient.OnConnectionChanged += OnConnectionChanged;
            }
            // A repeated start reuses the existing client and calls Start again; IsStreaming
            // reflects the result of that call.
            IsStreaming = _tcpClient?.Start(autoReconnect) ?? false;

            return Task.FromResult(IsStreaming);
        }

        public void StopStreaming()
        {
            // When the provider was never started, this only clears the reference.
            if (_tcpClient is not null)
            {
                // Handlers are removed only after Stop, so a connection change raised during Stop
                // still reaches subscribers.
                _tcpClient.Stop();
                _tcpClient.OnDataReceived -= OnTcpDataReceived;
                _tcpClient.OnConnectionChanged -= OnConnectionChanged;

                IsStreaming = false;
            }
            _tcpClient = null;
        }

        /// <summary>
        /// Subclasses can override this to change how e.Message is raised; exceptions from
        /// subscribers are discarded.
        /// </summary>
        protected virtual void OnTcpDataReceived(object sender, TcpClientDataReceived e)
        {
            try
            {
                StreamDataReceivedEventHandler?.Invoke(this, new StreamDataReceivedEventArgs(e.Message));
            }
            catch (Exception)
            {
            }
        }

        private void OnConnectionChanged(object sender, TcpClientConnectionChanged e)
        {
            try
            {
                // Passes on the client's connection flag without updating IsStreaming, so
                // IsStreaming can stay true after the link drops.
                StreamConnectionChangedEventHandler?.Invoke(this, new StreamConnectionChangedEventArgs(e.Isconnected));
            }
            catch (Exception)
            {
            }
        }
    }
}
