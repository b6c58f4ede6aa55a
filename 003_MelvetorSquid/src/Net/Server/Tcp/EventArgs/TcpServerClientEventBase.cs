/*
 * Common base for per-client event data, so derived constructors can set the client.
 */
using System;

namespace Melvetor.Squid.Net.Server.Tcp.EventArgs
{
    public abstract class TcpServerClientEventBase : System.EventArgs
    {
        public TcpServerClient TcpServerClient { get; protected set; }
    }
}
