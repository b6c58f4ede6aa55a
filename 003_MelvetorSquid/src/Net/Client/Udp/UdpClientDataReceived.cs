/*
 * Holds one received datagram: the sender's endpoint, which can be used as a Reply target, and its
 * text decoded as ASCII.
 */
using System.Net;

namespace Melvetor.Squid.Net.Client.Udp
{
    public class UdpClientDataReceived
    {
        public IPEndPoint Sender;
        public string Message;
        
        public UdpClientDataReceived(IPEndPoint sender, string msg)
        {
            Sender = sender;
            Message = msg;
        }
    }
}
