namespace Melvetor.Squid.Hardware.Config
{
    /// <summary>
    /// The address and port a network stream provider uses.
    /// </summary>
    public abstract class NetworkStreamProviderConfigBase
    {
        /// <summary>
        /// The address to connect to, or the multicast group to join.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// The port.
        /// </summary>
        public int Port { get; set; }
    }
}
