/*
 * Event data carrying the connection state TcpListeningClient reports on each change.
 */
using System;

namespace Melvetor.Squid.Net.Client.Tcp
{
    public class TcpClientConnectionChanged : EventArgs
    {
        public bool Isconnected;
        
        public TcpClientConnectionChanged(bool state)
        {
            Isconnected = state;
        }
    }
}
