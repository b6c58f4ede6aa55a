/*
 * Carries one value read from a client's stream. It also has a helper that turns the value into a
 * char when it fits.
 */
using System;

namespace Melvetor.Squid.Net.Server.Tcp.EventArgs
{
    public class TcpServerClientByteReceivedEventArgs : TcpServerClientEventBase
    {
        public int ReceivedData { get; private set; }

        public TcpServerClientByteReceivedEventArgs(TcpServerClient tcpServerClient, int data)
        {
            TcpServerClient = tcpServerClient;
            ReceivedData = data;
        }


        public char ReceivedDataAsChar()
        {
            // Negative values such as the end-of-stream -1, and values too large for a char, both
            // yield the default '\0' instead of throwing.
            if (ReceivedData >= 0)
            {
                try
                {
                    return Convert.ToChar(ReceivedData);
                }
                catch { }
            }

            return default;
        }
    }
}
