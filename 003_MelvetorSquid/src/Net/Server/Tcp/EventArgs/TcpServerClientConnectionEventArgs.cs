/*
 * Event data naming the TcpServerClient that the server has just added to or removed from its
 * connected set.
 */
namespace Melvetor.Squid.Net.Server.Tcp.EventArgs
{
    public class TcpServerClientConnectionEventArgs : System.EventArgs
    {
        public TcpServerClient TcpServerClient { get; private set; }

        public TcpServerClientConnectionEventArgs(TcpServerClient tcpServerClient)
        {
            TcpServerClient = tcpServerClient;
        }
    }
}
