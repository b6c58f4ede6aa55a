/*
 * Event data carrying one chunk of ASCII text read from the TCP stream.
 */
using System;

namespace Melvetor.Squid.Net.Client.Tcp
{
    public class TcpClientDataReceived : EventArgs
    {
        public string Message;
        
        public TcpClientDataReceived(string msg)
        {
            Message = msg;
        }
    }
}
