// Stand-in for Sockets.Plugin (rda.SocketsForPCL), which is not served: only the members
// Melvetor.Squid calls, over System.Net.Sockets.
using System.IO;
using System.Net;
using System.Net.Sockets;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    /// <summary>
    /// An accepted TCP connection; both streams are the one network stream.
    /// </summary>
    public class TcpSocketClient : ITcpSocketClient
    {
        private readonly TcpClient _client;
        private readonly NetworkStream _stream;

        public TcpSocketClient(TcpClient client)
        {
            _client = client;
            _stream = client.GetStream();
            var endPoint = (IPEndPoint)client.Client.RemoteEndPoint;
            RemoteAddress = endPoint.Address.ToString();
            RemotePort = endPoint.Port;
        }

        /// <inheritdoc />
        public string RemoteAddress { get; }

        /// <inheritdoc />
        public int RemotePort { get; }

        /// <inheritdoc />
        public Stream ReadStream => _stream;

        /// <inheritdoc />
        public Stream WriteStream => _stream;

        /// <summary>
        /// Closes the connection.
        /// </summary>
        public void Dispose()
        {
            _stream.Dispose();
            _client.Close();
        }
    }
}
