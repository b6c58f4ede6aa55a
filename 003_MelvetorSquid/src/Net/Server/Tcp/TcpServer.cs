/*
 * Accepts TCP connections on a port, wraps each socket in a TcpServerClient and keeps the wrappers
 * in a concurrent map keyed by the socket. Each wrapper gets RemoveConnectedClient as its
 * disconnect callback, so a client drops itself from the map when its read loop or connection
 * check fails. Start must run before any connection can arrive. Stop disconnects every client,
 * then stops and disposes the listener asynchronously. SendToClients writes one line to every
 * client present at that moment.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Server.Tcp.EventArgs;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;

namespace Melvetor.Squid.Net.Server.Tcp
{
    public class TcpServer : IDisposable
    {
        private readonly ILogService _logService;
        /// <summary>
        /// Keyed by the socket because the disconnect callback only gets the socket back and must
        /// use it to find and remove its wrapper.
        /// </summary>
        private ConcurrentDictionary<ITcpSocketClient, TcpServerClient> _connectedClients = new ConcurrentDictionary<ITcpSocketClient, TcpServerClient>();
        private ITcpServerClientConfig _clientConfig;
        private TcpSocketListener _tcpListener;

        public event EventHandler<TcpServerClientConnectionEventArgs> OnTcpServerClientConnected;
        public event EventHandler<TcpServerClientConnectionEventArgs> OnTcpServerClientDisconnected;

        public TcpServer(ILogService logService)
        {
            _clientConfig = new TcpServerClientConfig();
            _logService = logService;
        }

        public TcpServer(ITcpServerClientConfig clientConfig, ILogService logService)
        {
            _clientConfig = clientConfig;
            _logService = logService;
        }
        
        public void Start(int port)
        {
            _tcpListener = new TcpSocketListener();
            _tcpListener.ConnectionReceived -= _tcpListener_ConnectionReceived;
            _tcpListener.ConnectionReceived += _tcpListener_ConnectionReceived;

            // Not awaited: Start returns at once, and a failure to listen is only logged.
            _tcpListener.StartListeningAsync(port)
                .ContinueWith(x => _logService.LogMessage("Error in TcpServer.Start", ErrorLevel.Information, x.Exception),
                    System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }

        public void Stop()
        {
            if (_tcpListener != null)
            {
                DisconnectAllClients();

                // Captured so the continuation disposes this listener even if a later Start has
                // since replaced the field.
                var listener = _tcpListener;
                listener?
                    .StopListeningAsync()
                    .ContinueWith(x =>
                    {
                        listener.Dispose();
                        // Clears the field only if it still holds this listener, so a listener
                        // from a later Start is kept.
                        System.Threading.Interlocked.CompareExchange(ref _tcpListener, null, listener);
                    });
            }
        }


        /// <summary>
        /// Handler for new connection attempts
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _tcpListener_ConnectionReceived(object sender, TcpSocketListenerConnectEventArgs e)
        {
            AddConnectedClient(e.SocketClient);
        }

        /// <summary>
        /// Add a newly connecting client to our collection and start its read loop
        /// </summary>
        /// <param name="client"></param>
        private void AddConnectedClient(ITcpSocketClient client)
        {
            var clientWrapper = new TcpServerClient(_clientConfig, client, RemoveConnectedClient, _logService);

            // TryAdd fails if this socket is already tracked, and the new wrapper is then never
            // started.
            if (_connectedClients.TryAdd(client, clientWrapper))
            {
                // Raised before Start, so handlers attached here are in place before the first
                // byte is read.
                OnTcpServerClientConnected?.Invoke(this, new TcpServerClientConnectionEventArgs(clientWrapper));

                clientWrapper.Start();
            }
        }

        /// <summary>
        /// Remove a specific client from our connected collection
        /// </summary>
        /// <param name="client">Client to remove</param>
        private void RemoveConnectedClient(ITcpSocketClient client)
        {
            try
            {
                // Only the first removal of a socket gets a wrapper back. Repeated disconnects
                // from the read loop and the connection check therefore raise the event and
                // dispose only once, and later calls do nothing.
                if (_connectedClients.TryRemove(client, out var clientWrapper))
                {
                    OnTcpServerClientDisconnected?.Invoke(this, new TcpServerClientConnectionEventArgs(clientWrapper));

                    clientWrapper.Stop();
                    clientWrapper.Dispose();
                    clientWrapper = null;
                }
            }
            catch (Exception e)
            {
                _logService.LogMessage("Error in TcpServer.RemoveConnectedClient", ErrorLevel.Information, e);
            }
        }

        /// <summary>
        /// Allows sending data to all connected clients from external code
        /// </summary>
        /// <param name="message"></param>
        public void SendToClients(string message)
        {
            // Iterates a snapshot, so clients that connect or drop during the loop don't change
            // it.
            var clients = _connectedClients.Values.ToList();

            foreach (var client in clients)
            {
                client.SendMessage(message);
            }
        }

        private void DisconnectAllClients()
        {
            // Takes a snapshot first because each RemoveConnectedClient call removes an entry from
            // the map.
            var clients = _connectedClients.Keys.ToList();

            foreach (var client in clients)
            {
                RemoveConnectedClient(client);
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~TcpServer()
        {
            // The finalizer path does nothing; only an explicit Dispose stops the server.
            Dispose(false);
        }

        /// <param name="disposing">indicates whether resources should be cleaned</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }
        #endregion //IDisposable

    }
}
