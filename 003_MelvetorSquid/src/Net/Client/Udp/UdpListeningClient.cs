/*
 * UDP listener that binds to a local endpoint, can join a multicast group, receives through
 * UdpBase.Receive and answers senders with Reply.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Melvetor.Squid.Net.Client.Udp
{
    public class UdpListeningClient : UdpBase
    {
        private IPEndPoint _listenOn;
        
        /// <summary>
        /// Defaults to every local address on port 32123, with no multicast group.
        /// </summary>
        public UdpListeningClient() : this(new IPEndPoint(IPAddress.Any, 32123), null)
        {
        }
        
        public UdpListeningClient(IPEndPoint endpoint, string multicastIp = null)
        {
            try
            {
                _listenOn = endpoint;

                // Without this line, you get an error and can't reconnect without rebooting
                // More info: https://stackoverflow.com/questions/1010355/udpclient-usage-in-c-sharp
                _udpServer.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.IpTimeToLive, true);

                _udpServer.Client.Bind(_listenOn);

                if (!String.IsNullOrEmpty(multicastIp))
                {
                    var multicastGroup = IPAddress.Parse(multicastIp);
                    _udpServer.JoinMulticastGroup(multicastGroup);
                }
            }
            catch (Exception e)
            {
                // Closing before rethrowing releases the socket created in UdpBase when binding or
                // joining fails, for example when IPAddress.Parse rejects multicastIp.
                _udpServer.Close();
                throw;
            }
        }

        public UdpListeningClient(int port)
        {
            // Replaces the socket created in UdpBase with one already bound to this port on any
            // local address.
            _udpServer = new UdpClient(port);
        }
        
        public void Reply(string message, IPEndPoint endpoint)
        {
            var bytesRead = Encoding.ASCII.GetBytes(message);
            _udpServer.Send(bytesRead, bytesRead.Length, endpoint);
        }
        
        public void Stop()
        {
            // Closing makes a pending Receive fail, so it returns null.
            _udpServer.Close();
        }
    }
}
