// Stand-in for Sockets.Plugin (rda.SocketsForPCL), which is not served: only the members
// Melvetor.Squid calls, over System.Net.Sockets.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    /// <summary>
    /// Listens on a port on every interface and raises ConnectionReceived for each accepted
    /// connection.
    /// </summary>
    public class TcpSocketListener : IDisposable
    {
        private TcpListener _listener;

        /// <summary>
        /// Raised on a pool thread for each accepted connection.
        /// </summary>
        public event EventHandler<TcpSocketListenerConnectEventArgs> ConnectionReceived;

        /// <summary>
        /// Starts listening; accepting goes on in the background until StopListeningAsync.
        /// </summary>
        public Task StartListeningAsync(int port)
        {
            _listener = new TcpListener(IPAddress.Any, port);
            _listener.Start();
            _ = AcceptLoopAsync(_listener);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops accepting; connections already handed out stay open.
        /// </summary>
        public Task StopListeningAsync()
        {
            _listener?.Stop();
            _listener = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Stops listening.
        /// </summary>
        public void Dispose()
        {
            StopListeningAsync();
        }

        private async Task AcceptLoopAsync(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    // The listener was stopped.
                    return;
                }

                ConnectionReceived?.Invoke(this, new TcpSocketListenerConnectEventArgs(new TcpSocketClient(client)));
            }
        }
    }
}
