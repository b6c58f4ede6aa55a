// Stand-in for Sockets.Plugin (rda.SocketsForPCL), which is not served: only the members
// Melvetor.Squid calls, over System.Net.Sockets.
using System;
using System.IO;

namespace Sockets.Plugin.Abstractions
{
    /// <summary>
    /// One connected TCP peer.
    /// </summary>
    public interface ITcpSocketClient : IDisposable
    {
        /// <summary>
        /// The peer's IP address as text.
        /// </summary>
        string RemoteAddress { get; }

        /// <summary>
        /// The peer's port.
        /// </summary>
        int RemotePort { get; }

        /// <summary>
        /// The stream to read what the peer sends.
        /// </summary>
        Stream ReadStream { get; }

        /// <summary>
        /// The stream to write to the peer.
        /// </summary>
        Stream WriteStream { get; }
    }
}
