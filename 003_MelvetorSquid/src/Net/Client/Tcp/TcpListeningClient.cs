/*
 * Keeps a TCP connection to one host and port, reads incoming bytes in a background loop and
 * raises them as ASCII text, and can reconnect when the link drops. Start connects synchronously.
 * On success it starts the read loop and a one-shot status timer that rearms itself every 2
 * seconds while listening. When a status check finds the peer gone, it raises OnConnectionChanged.
 * With auto-reconnect, the check also tears down the socket and arms a second one-shot timer,
 * which retries every 2 seconds until a connect succeeds. The read loop and both timer callbacks
 * share the _isListening, _isConnected and _isReconnecting flags without locking.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Melvetor.Squid.Net.Client.Tcp
{
    public class TcpListeningClient
    {
        private TcpClient _client;
        private NetworkStream _nwStream;
        private bool _isListening;
        private Thread _listeningThread;
        private string _ipAddress;
        private int _port;
        private Timer _checkConnectionStatusTimer;
        private Timer _reconnectTimer;
        private bool _isConnected;
        private bool _isReconnecting;
        private bool _autoReconnect;
        /// <summary>
        /// Set by Start and never cleared; StartInternal starts the read loop and status timer only
        /// when it is true.
        /// </summary>
        private bool _requestedStart;
        
        private static int _listenerCount;
        private int _listenerInstance;
        
        #region Events
        public event EventHandler<TcpClientDataReceived> OnDataReceived;
        public event EventHandler<TcpClientConnectionChanged> OnConnectionChanged;
        #endregion

        #region Constructor
        private int _connectionCheckIntervalMs = 2000;
        private int _reconnectIntervalMs = 2000;
        public TcpListeningClient(string ipAddress, int port)
        {
            _ipAddress = ipAddress;
            _port = port;
            _isConnected = false;
            _isReconnecting = false;

            // These timers start unscheduled; the Kick methods later arm them with a due time and
            // an infinite period, so each callback fires once per arming.
            _checkConnectionStatusTimer = new Timer(CheckConnection);
            _reconnectTimer = new Timer(TryReconnect);
        }
        #endregion
        
        #region Public methods
        public bool Start(bool autoReconnect)
        {
            _requestedStart = true;
            _autoReconnect = autoReconnect;
            return StartInternal();
        }
        
        public void Stop()
        {
            StopInternal();
        }
        #endregion

        #region Internal connection handling
        private bool StartInternal()
        {
            try
            {
                _client = new TcpClient();
                _client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                _client.Client.Connect(_ipAddress, _port);
                _nwStream = _client.GetStream();
            }
            catch (Exception e)
            {
                // The _isReconnecting test keeps a failed retry from TryReconnect from starting a
                // second cycle. Without auto-reconnect, a failure is reported only by the false
                // return.
                if (!_isReconnecting && _requestedStart && _autoReconnect)
                {
                    StartReconnect();
                }
                return false;
            }

            _isReconnecting = false;

            _isListening = true;
            _isConnected = true;
            OnConnectionChanged?.Invoke(this, new TcpClientConnectionChanged(_isConnected));

            if (_requestedStart)
            {
                if (_listeningThread != null)
                {
                    // .NET Core has no thread abort; the earlier loop ends once it sees
                    // _isListening cleared by the disconnect.
                    try
                    {
                        _listeningThread.Abort();
                    }
                    catch (PlatformNotSupportedException)
                    {
                    }
                }

                // Listen is async void, so this thread runs only until the first read that does
                // not complete at once; the loop then continues on thread-pool continuations and
                // stops through _isListening.
                _listeningThread = new Thread(Listen);
                _listeningThread.Priority = ThreadPriority.Normal;
                _listeningThread.IsBackground = true;
                _listeningThread.Start();

                KickConnectionStatusTimer();
            }

            return _requestedStart;
        }

        private void StopInternal()
        {
            _reconnectTimer?.Change(-1, -1);
            _nwStream?.Dispose();
            _nwStream = null;
            _client?.Close();
            _client = null;
            // Clearing _isListening ends the read loop on its next pass and stops status polling,
            // because CheckConnection returns early without rearming.
            _isListening = false;
            _isReconnecting = false;
        }

        private void StartReconnect()
        {
            if (_isReconnecting) return;

            // StopInternal clears _isReconnecting, so the flag is set again after it.
            StopInternal();

            _isListening = false;
            _isReconnecting = true;
            KickReconnectTimer();
        }
        #endregion

        #region Internal listening thread
        private async void Listen()
        {
            _listenerInstance = ++_listenerCount;
            if (_client != null)
            {
                // One buffer sized to the socket's receive buffer is reused for every read; TCP
                // keeps no message boundaries, so one event may carry part of a message or several
                // messages joined together.
                var bytesToRead = new byte[_client.ReceiveBufferSize];
                while (_isListening)
                {
                    try
                    {
                        // After StopInternal nulls _nwStream, awaiting the null task throws; the
                        // catch turns this into a 50 ms pause before _isListening is checked
                        // again.
                        var bytesRead = await _nwStream?.ReadAsync(bytesToRead, 0, _client.ReceiveBufferSize);
                        if (bytesRead > 0)
                        {
                            var message = Encoding.ASCII.GetString(bytesToRead, 0, bytesRead);
                            Array.Clear(bytesToRead, 0, bytesRead);
                            if (!String.IsNullOrEmpty(message))
                            {
                                OnDataReceived?.Invoke(this, new TcpClientDataReceived(message));
                            }
                        }
                        else
                        {
                            // A zero-byte read means the peer closed its side; the loop only waits
                            // and leaves detection to the status check.
                            await Task.Delay(50);
                        }
                    }
                    catch (Exception ex)
                    {
                        await Task.Delay(50);
                    }
                }
            }

            _listeningThread = null;
        }
        #endregion

        #region Connection state handlers
        private void CheckConnection(object state)
        {
            if (!_isListening)
            {
                return;
            }
            
            try
            {
                // Poll waits up to 5000 microseconds (5 ms); readable with zero bytes available
                // means the peer closed or reset the link, so newConnectedState is true when the
                // link is gone.
                var part1 = _client.Client.Poll(5000, SelectMode.SelectRead);
                var part2 = (_client.Client.Available == 0);
                var newConnectedState = part1 && part2;

                // Example: while connected, a dropped peer gives true, the values match,
                // _isConnected flips to false and the event fires; a live link gives false and
                // nothing changes.
                if (_isConnected == newConnectedState)
                {
                    _isConnected = !newConnectedState;
                    OnConnectionChanged?.Invoke(this, new TcpClientConnectionChanged(_isConnected));
                    if (!_isConnected && _autoReconnect)
                    {
                        _isListening = false;
                        StartReconnect();
                    }
                }
            }
            catch (Exception e)
            {

            }
            
            // After StartReconnect has cleared _isListening this does nothing; polling resumes
            // when StartInternal next succeeds.
            KickConnectionStatusTimer();
        }
        #endregion
        
        #region Utility methods
        private bool CheckRemote(string host, int port)
        {
            bool connected = false;
            try
            {
                var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, false);
                s.Connect(host, port);
                if (s.Connected) connected = true;
                s.Close();
            }
            catch (SocketException e)
            {

            }

            return connected;
        }

        private void KickConnectionStatusTimer()
        {
            if (_isListening)
            {
                _checkConnectionStatusTimer?.Change(_connectionCheckIntervalMs, -1);
            }
        }
        #endregion

        #region Reconnect timer
        private void TryReconnect(object state)
        {
            if (_isReconnecting)
            {
                // A failed attempt leaves _isListening false and rearms for another try in 2000
                // ms; Connect blocks this callback, so the spacing is 2 s plus the connect time.
                StartInternal();
                if (_isListening)
                {
                    _isReconnecting = false;
                }
                else
                {
                    KickReconnectTimer();
                }
            }
        }
        
        private void KickReconnectTimer()
        {
            if (_isReconnecting)
            {
                _reconnectTimer?.Change(_reconnectIntervalMs, -1);
            }
        }
        #endregion
    }
}
