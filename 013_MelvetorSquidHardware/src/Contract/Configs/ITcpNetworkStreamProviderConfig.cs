namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// A TCP stream: the address and port to connect to.
    /// </summary>
    public interface ITcpNetworkStreamProviderConfig : IStreamProviderConfigBase
    {
        /// <summary>
        /// The address to connect to.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// The port to connect to.
        /// </summary>
        int Port { get; set; }
    }
}
