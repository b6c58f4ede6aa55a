// Stand-in for Sockets.Plugin (rda.SocketsForPCL), which is not served: only the members
// Melvetor.Squid calls, over System.Net.Sockets.
using System;

namespace Sockets.Plugin.Abstractions
{
    /// <summary>
    /// Raised by a listener for each accepted connection.
    /// </summary>
    public class TcpSocketListenerConnectEventArgs : EventArgs
    {
        /// <summary>
        /// The accepted connection.
        /// </summary>
        public ITcpSocketClient SocketClient { get; }

        public TcpSocketListenerConnectEventArgs(ITcpSocketClient socketClient)
        {
            SocketClient = socketClient;
        }
    }
}
