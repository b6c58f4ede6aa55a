/*
 * Runs one accepted connection. A background task reads the socket one char at a time, raises a
 * per-byte event and assembles lines that end in the configured terminator. When the check
 * interval is positive, a one-shot timer writes a check message after that long with no traffic,
 * and every read, send or check re-arms it. A failed check or read calls the owner's disconnect
 * callback, which in TcpServer stops and disposes this object. Writes from SendMessage and the
 * timer share a one-slot semaphore, so they never interleave.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Melvetor.Squid.Logging.Contract;
using Melvetor.Squid.Net.Server.Tcp.EventArgs;
using Sockets.Plugin.Abstractions;

namespace Melvetor.Squid.Net.Server.Tcp
{
    /// <summary>
    /// Handles the communication with connected TCP socket clients
    /// </summary>
    public class TcpServerClient
    {
        public event EventHandler<TcpServerClientByteReceivedEventArgs> OnByteReceived;
        public event EventHandler<TcpServerClientLineReceivedEventArgs> OnLineRecieved;
        
        private readonly SemaphoreSlim _streamWriterLock = new SemaphoreSlim(1, 1);

        private ITcpSocketClient _tcpClient;
        private StreamReader _streamReader;
        private StreamWriter _streamWriter;

        private CancellationTokenSource _readSocketTokenSource;
        private Task _readTask;

        private Action<ITcpSocketClient> _onClientDisconnect;

        private Timer _connectCheckTimer;

        private ILogService _logService;

        private string _remoteAddress;
        private int _remotePort;
        private ITcpServerClientConfig _clientConfig;

        /// <summary>
        /// Initialize a new instance of TcpServerClient
        /// </summary>
        /// <param name="config">TCP server client config</param>
        /// <param name="client">Client object</param>
        /// <param name="onDisconnect">Event fired when client is removed</param>
        /// <param name="logService">Log service for logging client errors</param>
        public TcpServerClient(ITcpServerClientConfig config, ITcpSocketClient client, Action<ITcpSocketClient> onDisconnect, ILogService logService)
        {
            _clientConfig = config;
            _tcpClient = client;
            _onClientDisconnect = onDisconnect;
            // Created disarmed; Start arms it only when the interval is positive.
            _connectCheckTimer = new Timer(CheckConnection);
            _logService = logService;

            // Address and port are copied now so that log messages still have them after the
            // socket is disposed.
            _remoteAddress = _tcpClient.RemoteAddress;
            _remotePort = _tcpClient.RemotePort;
        }

        /// <summary>
        /// Start processing commands from the client connection
        /// </summary>
        public void Start()
        {
            _streamReader = new StreamReader(_tcpClient.ReadStream);
            // AutoFlush sends each message and check at once rather than holding it in a buffer.
            _streamWriter = new StreamWriter(_tcpClient.WriteStream) { AutoFlush = true };

            _readSocketTokenSource?.Cancel();
            _readSocketTokenSource = new CancellationTokenSource();
            if (_clientConfig.ConnectionCheckIntervalMs > 0)
            {
                _ = _connectCheckTimer.Change(_clientConfig.ConnectionCheckIntervalMs, Timeout.Infinite); // Timeout.Infinite => prevents re-registering the callback
            }
            // The token only stops the task from starting if it is already cancelled. The loop
            // itself polls the token between reads, so a blocked Read is not interrupted by Stop.
            _readTask = Task.Run(() =>
            {
                ReadSocketForever();
            }, _readSocketTokenSource.Token);
        }

        public void Stop()
        {
            // Requires Start first, because the token source is created there. Cancelling also
            // stops KickConnectionChecktimer from re-arming the timer.
            _readSocketTokenSource.Cancel();
            _ = _connectCheckTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }


        /// <summary>
        /// Dispose the client object
        /// </summary>
        public void Dispose()
        {
            // Each field is nulled so that the ?. calls in SendMessage and CheckConnection skip
            // their work after disposal.
            _streamReader.Dispose();
            _streamReader = null;

            _streamWriter.Dispose();
            _streamWriter = null;

            _tcpClient.Dispose();
            _tcpClient = null;

            _connectCheckTimer?.Dispose();
            _connectCheckTimer = null;
        }

        /// <summary>
        /// Send a message to this connected client
        /// </summary>
        /// <param name="message"></param>
        public void SendMessage(string message)
        {
            // Waits for any check write in progress to finish. Send failures are swallowed, so
            // callers get no signal that a client is gone.
            _streamWriterLock.Wait();
            try
            {
                _streamWriter?.WriteLine(message);
                // A successful send counts as traffic and pushes the next check back a full
                // interval.
                KickConnectionChecktimer();
            }
            catch (Exception)
            {
            }
            finally
            {
                _streamWriterLock.Release();
            }
        }

        /// <summary>
        /// Sends the connection check message
        /// </summary>
        /// <param name="state"></param>
        private void CheckConnection(object state)
        {
            _streamWriterLock.Wait();
            try
            {
                // A write error is the only failure signal; the peer is then treated as gone and
                // removed through the disconnect callback.
                _streamWriter?.WriteLine(_clientConfig.ConnectionCheckMessage);
            }
            catch (Exception e)
            {
                _logService.LogMessage($"Check client connection failed, disconnecting client => {_remoteAddress} : {_remotePort}", Contract.Enums.ErrorLevel.Warning, e);
                HandleDisconnect();
            }
            finally
            {
                _streamWriterLock.Release();
                // Re-arms after success or failure; after a disconnect the cancelled token
                // prevents re-arming.
                KickConnectionChecktimer();
            }
        }

        private void KickConnectionChecktimer()
        {
            if (_clientConfig.ConnectionCheckIntervalMs <= 0)
            {
                return;
            }

            // A null source makes the whole expression false, so the timer is armed only after
            // Start and before Stop. Example with 5000 ms: a byte at 0 ms schedules a check at
            // 5000 ms, and another byte at 3000 ms moves it to 8000 ms.
            if (!_readSocketTokenSource?.IsCancellationRequested ?? false)
            {
                _ = _connectCheckTimer?.Change(_clientConfig.ConnectionCheckIntervalMs, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Called when a client is disconnecting
        /// </summary>
        private void HandleDisconnect()
        {
            try
            {
                // The timer is halted before the callback so that no check fires while the owner
                // tears this client down. The socket passed is the owner's map key.
                _ = _connectCheckTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                _onClientDisconnect?.Invoke(_tcpClient);
            }
            catch (Exception e)
            {
                _logService.LogMessage("ClientHandler.HandleDisconnect error", Contract.Enums.ErrorLevel.Information, e);
            }
        }

        /// <summary>
        /// Processes commands from the connected client
        /// </summary>
        private void ReadSocketForever()
        {
            while (!_readSocketTokenSource.IsCancellationRequested)
            {
                var command = string.Empty;

                while (!_readSocketTokenSource.IsCancellationRequested)
                {
                    var data = 0;
                    try
                    {
                        data = _streamReader.Read();
                    }
                    catch (Exception e)
                    {
                        // A read exception is mapped to 0 so that it follows the same disconnect
                        // path as a read of 0.
                        data = 0;
                        _logService.LogMessage($"Exception reading client socket stream => {_remoteAddress} : {_remotePort}", Contract.Enums.ErrorLevel.Information, e);
                    }

                    // A value of 0 ends the loop and disconnects the client, so a NUL char from
                    // the peer also closes the connection.
                    if (data == 0)
                    {
                        _logService.LogMessage($"Error reading client socket stream, disconnecting client => {_remoteAddress} : {_remotePort}, current command string => {command}", Contract.Enums.ErrorLevel.Information);
                        HandleDisconnect();
                        return;
                    }

                    KickConnectionChecktimer();
                    // Raised for every char, terminator included, before the char joins the line.
                    OnByteReceived?.Invoke(this, new TcpServerClientByteReceivedEventArgs(this, data));

                    if (data >= 0)
                    {
                        // Example with terminator "\r\n": the chars G, O, \r and \n build
                        // "GO\r\n", which ends with the terminator and breaks out of the loop. A
                        // multi-char terminator matches only once its last char arrives.
                        command += Convert.ToChar(data);

                        if (!command.EndsWith(_clientConfig.LineTerminator))
                        {
                            continue;
                        }

                        break; // we have a full string so process it
                    }
                    else
                    {
                        _logService.LogMessage($"Nothing to read, stream closed. disconnecting client => {_remoteAddress} : {_remotePort}, current command string => {command}", Contract.Enums.ErrorLevel.Information);

                        _ = _connectCheckTimer?.Change(Timeout.Infinite, Timeout.Infinite);
                        HandleDisconnect();
                    }
                }

                // Trim removes the terminator and surrounding whitespace, so "GO\r\n" is raised as
                // "GO" and a bare "\r\n" raises nothing.
                command = command.Trim();

                if (!string.IsNullOrEmpty(command))
                {
                    OnLineRecieved?.Invoke(this, new TcpServerClientLineReceivedEventArgs(this, command));
                }
            }
        }
    }
}
