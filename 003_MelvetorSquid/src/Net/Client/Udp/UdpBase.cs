/*
 * Shared base for the UDP classes: it owns the UdpClient and a Receive that awaits one datagram
 * and returns its sender and ASCII text, or null if receiving throws, as happens once the socket
 * is closed.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Melvetor.Squid.Net.Client.Udp
{
    public abstract class UdpBase
    {
        protected UdpClient _udpServer;

        protected UdpBase()
        {
            _udpServer = new UdpClient();
        }
        
        public async Task<UdpClientDataReceived> Receive()
        {
            try
            {
                var result = await _udpServer?.ReceiveAsync();
                return new UdpClientDataReceived(result.RemoteEndPoint, Encoding.ASCII.GetString(result.Buffer, 0, result.Buffer.Length));
            }
            catch (Exception e)
            {

            }

            return null;
        }
    }
}
