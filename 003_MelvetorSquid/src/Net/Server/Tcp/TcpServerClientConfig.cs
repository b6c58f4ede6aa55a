/*
 * Default settings for TcpServerClient: connection checks off, a tab as the check message, and
 * CRLF as the line terminator.
 */
namespace Melvetor.Squid.Net.Server.Tcp
{
    /// <summary>
    /// An interval of 0 or less leaves the timer unarmed, because TcpServerClient arms it only when
    /// the value is positive.
    /// </summary>
    public class TcpServerClientConfig: ITcpServerClientConfig
    {
        /// <summary>
        /// How often to check the client connection in ms. Set to -1 to disable
        /// </summary>
        public int ConnectionCheckIntervalMs { get; set; } = -1;

        /// <summary>
        /// Message to send when testing the client's connection
        /// </summary>
        public string ConnectionCheckMessage { get; set; } = "\t";

        /// <summary>
        /// Line terminator(s) used to determine the end of a command
        /// </summary>
        public string LineTerminator { get; set; } = "\r\n";
    }
}
