/*
 * Exposes three read-only values: a millisecond check interval, a check message and a line
 * terminator.
 */
namespace Melvetor.Squid.Net.Server.Tcp
{
    public interface ITcpServerClientConfig
    {
        int ConnectionCheckIntervalMs { get; }
        string ConnectionCheckMessage { get; }
        string LineTerminator { get; }
    }
}
