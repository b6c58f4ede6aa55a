/*
 * UDP sender tied to one remote host: ConnectTo fixes the destination, and Send ASCII-encodes text
 * and sends it there.
 */
using System.Net.Sockets;
using System.Text;

namespace Melvetor.Squid.Net.Client.Udp
{
    public class UdpUser : UdpBase
    {
        private UdpUser()
        {
        }

        public static UdpUser ConnectTo(string hostname, int port)
        {
            var connection = new UdpUser();
            // A UDP Connect sends nothing; it sets the default destination and filters incoming
            // datagrams to that host.
            connection._udpServer.Connect(hostname, port);
            return connection;
        }

        public void Send(string message)
        {
            var datagram = Encoding.ASCII.GetBytes(message);
            _udpServer.Send(datagram, datagram.Length);
        }
    }
}
