/*
 * Event data for one complete line from a client, already trimmed of its terminator and
 * surrounding whitespace, and never empty.
 */
using System;

namespace Melvetor.Squid.Net.Server.Tcp.EventArgs
{
    public class TcpServerClientLineReceivedEventArgs : TcpServerClientEventBase
    {
        public string ReceivedData { get; private set; }

        public TcpServerClientLineReceivedEventArgs(TcpServerClient tcpServerClient, string data)
        {
            TcpServerClient = tcpServerClient;
            ReceivedData = data;
        }
    }
}
