/*
 * Listens for UDP datagrams on a configured port, optionally joining a multicast group, and raises
 * each received message as a stream event. Start sets a running flag, announces a connection, and
 * launches a background loop that creates the listener when needed, awaits datagrams and forwards
 * the non-null ones. Stop only clears the flag; the loop then stops the listener, discards it and
 * announces the disconnect.
 */
using Melvetor.Squid.Hardware.Config;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.EventArgs;
using Melvetor.Squid.Net.Client.Udp;
using System;

namespace Melvetor.Squid.Hardware.Provider
{
    using System.Net;
    using System.Threading.Tasks;

    public class UdpNetworkStreamProvider : IDataStreamProvider
    {
        private bool _running;
        private UdpListeningClient _udpListener;
        private IUdpNetworkStreamProviderConfig _config;

        public event EventHandler<StreamDataReceivedEventArgs> StreamDataReceivedEventHandler;

        public event EventHandler<StreamConnectionChangedEventArgs> StreamConnectionChangedEventHandler;

        public bool IsStreaming => _running;

        public UdpNetworkStreamProvider(IUdpNetworkStreamProviderConfig config)
        {
            _config = config;
        }

        public UdpNetworkStreamProvider(string ip, int port, bool connectMulticast)
        {
            _config = new UdpNetworkStreamProviderConfig(ip, port, connectMulticast);
        }

        public Task<bool> StartStreamingAsync(bool autoReconnect)
        {
            // A repeated start while running returns true without launching a second loop.
            if (_running)
                return Task.FromResult(true);

            _running = true;
            try
            {
                StreamConnectionChangedEventHandler?.Invoke(this, new StreamConnectionChangedEventArgs(true)); // Connected
            }
            catch (Exception)
            { }

            // The task is not awaited, so the method returns as soon as the loop is scheduled.
            Task.Run(async () =>
            {
                while (_running)
                {
                    try
                    {
                        // (Re)Create listener instance if needed
                        EnsureListenerCreated();

                        // If Receive throws, the outer catch waits one second and the next pass
                        // retries with the same listener, because only a null listener is
                        // recreated.
                        var data = await _udpListener?.Receive();
                        // A pending Receive is not interrupted by StopStreaming; the flag is
                        // checked only after it returns, so stopping takes effect after the next
                        // datagram or timeout.
                        if (!_running)
                            break;

                        // Only process non-null data objects
                        // Allows us to ignore "soft" timeouts (null data)
                        try
                        {
                            if (data is not null)
                                OnUdpDataReceived(this, data);
                            continue; // Message processed, get next waiting message
                        }
                        catch (Exception)
                        { }
                    }
                    catch (Exception)
                    {
                        // Pause before retrying so a persistent failure does not spin the loop
                        await Task.Delay(TimeSpan.FromSeconds(1));
                    }
                }
                try
                {
                    // Runs once the loop ends; the listener is set to null so that a later start
                    // creates a new one.
                    _udpListener?.Stop();
                    _udpListener = null;
                    StreamConnectionChangedEventHandler?.Invoke(this, new StreamConnectionChangedEventArgs(false)); // Disconnected
                }
                catch (Exception)
                { }
            });

            return Task.FromResult(_running);
        }

        private void EnsureListenerCreated()
        {
            if (_udpListener is null)
            {
                // Binds to all local interfaces on the configured port; the configured address is
                // passed as the multicast group only when MulticastConnection is set, and is
                // ignored otherwise.
                _udpListener = new UdpListeningClient(new IPEndPoint(IPAddress.Any, _config.Port), _config.MulticastConnection ? _config.IpAddress : null);
            }
        }

        public void StopStreaming()
        {
            // Only clears the flag, so IsStreaming turns false at once, while the listener may
            // stay open and the disconnect event arrives later from the loop.
            _running = false;
        }

        /// <summary>
        /// Subclasses can override this to handle each datagram; exceptions from subscribers are
        /// discarded.
        /// </summary>
        protected virtual void OnUdpDataReceived(object sender, UdpClientDataReceived e)
        {
            try
            {
                StreamDataReceivedEventHandler?.Invoke(this, new StreamDataReceivedEventArgs(e.Message));
            }
            catch (Exception)
            {
            }
        }
    }
}
